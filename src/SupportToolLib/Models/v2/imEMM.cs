/*
 * Data-contract classes that describe an EMM configuration document. imEmmConfig has four
 * sections, each mapped to its own class, and a serializer fills them by matching keys to member
 * names. No DataMember here sets Name, so each key must equal the property name exactly; that is
 * why properties keep names such as tree_icon_paint and EMM_SendAndFile. Numeric settings are
 * nullable ints and text settings are strings, so a key absent from the document stays null
 * instead of becoming zero.
 */
using SupportTool;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// This class hold the configurations of EMM Config File
    /// </summary>
    [DataContract()]
    public class imEmmConfig
    {
        /// <summary>
        /// Key tree_icon_paint. If the section is absent this stays null, so readers must check it
        /// before touching its members.
        /// </summary>
        [DataMember()]
        public TreeIconPaint tree_icon_paint { get; set; }

        /// <summary>
        /// The key is EMM_SendAndFile with a capital F, taken from the property name, not the
        /// lowercase f in the class name EmmSendAndfile.
        /// </summary>
        [DataMember()]
        public EmmSendAndfile EMM_SendAndFile { get; set; }

        /// <summary>
        /// Key emm_config, the largest section, deserialized into EmmConfig.
        /// </summary>
        [DataMember()]
        public EmmConfig emm_config { get; set; }

        /// <summary>
        /// Key wcs_config, deserialized into WcsConfig.
        /// </summary>
        [DataMember()]
        public WcsConfig wcs_config { get; set; }
    }

    /// <summary>
    /// This class hold the configurations of tree_icon_paint
    /// </summary>
    [DataContract()]
    public class TreeIconPaint
    {
        /// <summary>
        /// Both members are int?, so a section {"paint_cycle_count": 3} gives 3 here and leaves
        /// paint_interval null rather than 0.
        /// </summary>
        [DataMember()]
        public int? paint_cycle_count { get; set; }
        [DataMember()]
        public int? paint_interval { get; set; }
    }

    /// <summary>
    /// This class hold the configurations of EMM_SendAndfile
    /// </summary>
    [DataContract()]
    public class EmmSendAndfile
    {
        /// <summary>
        /// Settings in this section are int? rather than bool, so they take numbers from the
        /// document, not true or false, and stay null when a key is absent.
        /// </summary>
        [DataMember()]
        public int? EmailAddressTypeForNewMessage { get; set; }
        [DataMember()]
        public int? IncludeLuggageTag { get; set; }
        [DataMember()]
        public int? MaxClientMatterSearchResults { get; set; }
        [DataMember()]
        public int? EnableMultiSelection { get; set; }
        [DataMember()]
        public int? SearchForWorkspaces { get; set; }
        [DataMember()]
        public int? ShowSendOnly { get; set; }
        [DataMember()]
        public int? ShowSendAndFile { get; set; }
        /// <summary>
        /// ConfigKeyFormat is the only string in this section; every other member is int?.
        /// </summary>
        [DataMember()]
        public string ConfigKeyFormat { get; set; }
        [DataMember()]
        public int? RemoveLuggageTagForSendOnly { get; set; }
        [DataMember()]
        public int? RemoveBCC { get; set; }
        [DataMember()]
        public int? AutoSelectFileTo { get; set; }
        [DataMember()]
        public int? EnableLastFilingAction { get; set; }
        [DataMember()]
        public int? DefaultFilingAction { get; set; }
        [DataMember()]
        public int? EnableSendAndFileOnSendToRecipient { get; set; }
    }

    /// <summary>
    /// This class hold the configurations of emm_config
    /// </summary>
    [DataContract()]
    public class EmmConfig
    {
        /// <summary>
        /// FirmID and OldFirmID are strings, so identifier text is kept exactly as written,
        /// including any leading zeros.
        /// </summary>
        [DataMember()]
        public string FirmID { get; set; }
        [DataMember()]
        public string OldFirmID { get; set; }
        [DataMember()]
        public int? ForceFileOnSend { get; set; }
        [DataMember()]
        public int? SubjectTagRightAlign { get; set; }
        [DataMember()]
        public int? IgnoreBCCCheck { get; set; }
        [DataMember()]
        public int? MaxSuggestedLocations { get; set; }
        [DataMember()]
        public int? MaxRecentLocations { get; set; }
        [DataMember()]
        public int? MaxRecipientsForSuggestion { get; set; }
        [DataMember()]
        public int? DisableDefaultSuggestion { get; set; }
        [DataMember()]
        public int? SearchInterval { get; set; }
        [DataMember()]
        public int? SendAndFileEncryptedEmails { get; set; }
        [DataMember()]
        public int? DeletePermanently { get; set; }
        [DataMember()]
        public int? EnableClientMatterTagFormat { get; set; }
        [DataMember()]
        public int? ShowClientMatter { get; set; }
        [DataMember()]
        public int? ShowFullPathOnMouseHover { get; set; }
        [DataMember()]
        public int? RestoreSendAndFileAction { get; set; }
        [DataMember()]
        public int? HideDisplayName { get; set; }
        [DataMember()]
        public int? DisplayFilingOptions { get; set; }
        [DataMember()]
        public int? DefaultFilingOptions { get; set; }
        [DataMember()]
        public int? AlwaysPrivateForEmails { get; set; }
        [DataMember()]
        public int? SaveEmailOnSend { get; set; }
        [DataMember()]
        public int? EnforceOutlookSensitivity { get; set; }
        [DataMember()]
        public int? MaxAttachmentsToSave { get; set; }
        [DataMember()]
        public int? MaxEMailsForSaveAttachments { get; set; }
        /// <summary>
        /// This path is held as plain text; nothing in these classes checks that it exists.
        /// </summary>
        [DataMember()]
        public string LegacySuggestionDBFilePath { get; set; }
        [DataMember()]
        public int? MaxRecentSearches { get; set; }
        [DataMember()]
        public string FolderSuffix { get; set; }
        [DataMember()]
        public int? EnableSendSecureMessage { get; set; }
        [DataMember()]
        public int? MinimumAttachmentsSize { get; set; }
        [DataMember()]
        public int? ShowPromptOnFolderCreate { get; set; }
        [DataMember()]
        public int? FileMessageAsPrivate { get; set; }
        [DataMember()]
        public int? LoginOnStartup { get; set; }
        [DataMember()]
        public int? UseClientSideFiling { get; set; }
        [DataMember()]
        public int? EnableEMM { get; set; }
        /// <summary>
        /// LanguagesMenu, WebLocale and SuggestFilingLocationWhenRecipientsChange are strings among
        /// mostly int? members, so their values stay text and are not parsed here.
        /// </summary>
        [DataMember()]
        public string LanguagesMenu { get; set; }
        [DataMember()]
        public int? OfflineFilingInterval { get; set; }
        [DataMember()]
        public int? OfflineFilingDelayAfterConnect { get; set; }
        [DataMember()]
        public string WebLocale { get; set; }
        [DataMember()]
        public string SuggestFilingLocationWhenRecipientsChange { get; set; }
        [DataMember()]
        public int? EnableWorkPane { get; set; }
        [DataMember()]
        public int? ShowWorkPaneOnStartup { get; set; }
        [DataMember()]
        public int? ShowWorkPaneDelay { get; set; }
        [DataMember()]
        public int? InitializeWorkPaneOnStartup { get; set; }
        [DataMember()]
        public int? InsertLinkAsAttachmentOnly { get; set; }
        [DataMember()]
        public int? MinimumCharsWorkspaceSearch { get; set; }
        [DataMember()]
        public int? EnableCopyFolder { get; set; }
        [DataMember()]
        public int? EnableMoveFolder { get; set; }
        [DataMember()]
        public int? ShowClientMatterDescription { get; set; }
        [DataMember()]
        public int? AllowSearchAllDatabasesInBrowseDlg { get; set; }
        [DataMember()]
        public int? DefaultDragAndDropIsMove { get; set; }
        [DataMember()]
        public int? SetChromiumDir { get; set; }
        [DataMember()]
        public int? PrintSentItems { get; set; }
        [DataMember()]
        public int? SupportWatermark { get; set; }
        [DataMember()]
        public int? ShowClientMatterInToolbar { get; set; }
        [DataMember()]
        public int? NoOfDaysBeforeDelete { get; set; }
        [DataMember()]
        public int? NoOfRecordsInBatch { get; set; }
        [DataMember()]
        public int? FilingRetryCount { get; set; }
        [DataMember()]
        public int? WaitTimeForSuggestion { get; set; }
        /// <summary>
        /// The two message-class settings are single strings, not lists. Any separator inside them
        /// is left for the code that reads this object to split.
        /// </summary>
        [DataMember()]
        public string ExcludedMessageClassesForFiling { get; set; }
        [DataMember()]
        public string SupportedMessageClassesForFiling { get; set; }
        [DataMember()]
        public int? SuggestionDelayAfterFiling { get; set; }
        [DataMember()]
        public int? EnableMapSubfolders { get; set; }
    }

    /// <summary>
    /// This class hold the configurations of wcs_config
    /// </summary>
    [DataContract()]
    public class WcsConfig
    {
        /// <summary>
        /// The first nine members of this section are strings, even where names such as BatchSize
        /// and RetryCount suggest numbers or flags. Code that reads them must parse the text
        /// itself.
        /// </summary>
        [DataMember()]
        public string EnableInboxFiler { get; set; }
        [DataMember()]
        public string EnableMappedFolder { get; set; }
        [DataMember()]
        public string ExcludedMessageClasses { get; set; }
        [DataMember()]
        public string BatchSize { get; set; }
        [DataMember()]
        public string RetryCount { get; set; }
        [DataMember()]
        public string InboxFilerInterval { get; set; }
        [DataMember()]
        public string MappedFolderInterval { get; set; }
        [DataMember()]
        public string ProcessMappedFoldersOnStartup { get; set; }
        [DataMember()]
        public string EnableInboxFilerReprocessMode { get; set; }
        /// <summary>
        /// From here to the end the members are int? again, so this one section mixes text and
        /// numeric types.
        /// </summary>
        [DataMember()]
        public int? RegressNumOfDaysInboxFiler { get; set; }
        [DataMember()]
        public int? SyncRecipientsLimit { get; set; }
        [DataMember()]
        public int? ClientSideSendAndFile { get; set; }
        /// <summary>
        /// OutlookSyncWaitInterval is the last member. A key in the document with no matching
        /// property in these classes is ignored when reading.
        /// </summary>
        [DataMember()]
        public int? OutlookSyncWaitInterval { get; set; }
    }
}
