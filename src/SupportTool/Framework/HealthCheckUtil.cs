/*
 * Builds one registry health check per client setting. Each factory method fills a HealthCheck
 * with the setting's text, category, hive, primary and alternate key paths, value name, and Green,
 * Yellow and Red values. It then hands the object to a shared helper and returns that helper's
 * result. The helper is chosen by hive (LocalMachine or CurrentUser), by data kind (string or
 * UInt32), and by whether one value or a range is compared. HKLM methods turn the caller's Bitness
 * into a RegistryView; HKCU methods pass no view. The methods share no state and can run in any
 * order; only CheckUseAttributeSelections reads the registry itself, through IsWorkAnywhere,
 * before building its check.
 */
using System;
using System.Linq;

using Microsoft.Win32;

using SupportToolLib;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class HealthCheckUtil
    {
        /// <summary>
        /// Builds the HKLM string check for the Browser value. The description recommends N, and
        /// GreenValue holds the lowercase n, with y as YellowValue, so changing the recommendation
        /// means updating both the description text and GreenValue together.
        /// </summary>
        internal static HealthCheck CheckBrowserSetting(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            // Bitness.x64 selects the 64-bit registry view, and every other Bitness value selects
            // the 32-bit view. On 64-bit Windows, 32-bit software entries sit under the
            // WOW6432Node redirection, so the view decides which copy of these HKLM keys gets
            // read.
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            // The view travels as the second argument. RegistryKey and CustomRegistryKey both
            // travel inside the HealthCheck, leaving the choice between the two paths to the
            // helper.
            return LocalMachineStringValueCheck(new HealthCheck
            {

                Summary = "Browser",
                Description = "DeskSite includes a built-in web browser interface. The Browser registry setting controls the availability of the web browser interface. We recommend setting Browser to a value of N to disable the browser interface to avoid possible performance issues.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3121",
                TechNoteLink = "https://help.example/hc/en-us/articles/208108528-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "Browser",
                GreenValue = "n",
                YellowValue = "y",
                RedValue = "N/A"
            }, xRegBitness);
        }

        /// <summary>
        /// Numeric HKLM check where 0 is Green, matching the description's recommendation, and 1 is
        /// Yellow. The category is UnexpectedBehavior rather than Performance because the described
        /// risk is lost grid functionality, not speed.
        /// </summary>
        internal static HealthCheck CheckLegacyGridView(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            // Routed through the UInt32 value helper, so GreenValue, YellowValue and RedValue are
            // kept as strings holding whole numbers rather than the y/n text used by the string
            // checks.
            return LocalMachineUInt32ValueCheck(new HealthCheck
            {

                Summary = "LegacyGridView",
                Description = "DeskSite includes an enhanced Document Grid, which allows you to to arrange documents into groups according to some type of information. However, you can revert to the previous Document Grid functionality using the LegacyGridView registry setting. We recommend setting LegacyGridView to a value of 0 (zero) to prevent the loss of any grid functionality in the application.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3120",
                TechNoteLink = "https://help.example/hc/en-us/articles/208807897-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\DeskSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\DeskSite",
                RegistryValue = "LegacyGridView",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            }, xRegBitness);
        }

        /// <summary>
        /// The expected outcome depends on the client mode. Normally 1 is Green and 0 is Red. When
        /// IsWorkAnywhere reports the hosted flag as y, the two swap so 0 is Green and 1 is Red.
        /// Yellow stays -1 in both modes.
        /// </summary>
        internal static HealthCheck CheckUseAttributeSelections(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            // The same view feeds both IsWorkAnywhere and the final value check, so the hosted
            // flag and the setting come from the same 32-bit or 64-bit registry branch.
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            // Built field by field instead of with an object initializer so the hosted branch
            // below can overwrite single fields before the check is made.
            var xHC = new HealthCheck();

            xHC.Summary = "UseAttributeSelections";
            xHC.Description = "The UseAttributeSelections setting is enabled by default and optimizes DeskSite and FileSite performance by narrowing the scope of profile metadata required for documents viewed in a folder. This setting helps reduce the time to display folder contents and the overall network traffic, improving performance and user experience particularly when browsing large folders in daldaTia Work.";
            xHC.Type = HealthCheckType.Registry;
            xHC.TechNote = "12015-3108";
            xHC.TechNoteLink = "https://help.example/hc/en-us/articles/208108448-healthcheck";
            xHC.Category = HealthCheckCategory.Performance;
            xHC.RegistryHive = "HKLM";
            // These paths spell Worksite while most methods spell WorkSite. Registry key names are
            // case-insensitive, so both spellings reach the same key.
            xHC.RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\Common\Options";
            xHC.CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\Common\Options";
            xHC.RegistryValue = "UseAttributeSelections";
            // These are the expectations for a non-hosted client; the hosted branch below replaces
            // GreenValue and RedValue but leaves YellowValue alone.
            xHC.GreenValue = "1";
            xHC.YellowValue = "-1";
            xHC.RedValue = "0";

            // This test has to come before the check call at the end, since the helper only sees
            // whatever Green and Red hold at the moment the object is passed.
            if (IsWorkAnywhere(xRegBitness))
            {
                xHC.Description = "The UseAttributeSelections setting is enabled by default and optimizes DeskSite and FileSite performance by narrowing the scope of profile metadata required for documents viewed in a folder. This setting helps reduce the time to display folder contents and the overall network traffic, improving performance and user experience particularly when browsing large folders in daldaTia Work.";
                // Example: with Use Hosted DM set to Y, a stored 0 now equals GreenValue and a
                // stored 1 equals RedValue, the reverse of the normal mapping.
                xHC.GreenValue = "0";
                xHC.RedValue = "1";
            }


            // Passes the possibly adjusted check together with the view that was also used for the
            // hosted lookup.
            return LocalMachineUInt32ValueCheck(xHC, xRegBitness);
        }

        /// <summary>
        /// Returns true only when the Use Hosted DM value is found at the chosen key and its text,
        /// lowercased, equals y. A missing key, a missing value or any other text yields false.
        /// </summary>
        private static bool IsWorkAnywhere(RegistryView regBitness)
        {
            // Starts from the numbered options path, which takes precedence whenever it actually
            // holds the Use Hosted DM value.
            var xWorkSiteKey = @"SOFTWARE\Interwoven\Worksite\8.0\Common\Options";
            var xUseHostedDMValue = "Use Hosted DM";

            // Taken together, the condition holds whenever Use Hosted DM cannot be found at the
            // numbered path, whether the whole key is missing or only the value.
            if ((!RegKeyUtil.HKLMExists(xWorkSiteKey, regBitness)) ||
               ((RegKeyUtil.HKLMExists(xWorkSiteKey, regBitness)) && (!RegKeyUtil.HKLMValueExists(xWorkSiteKey, xUseHostedDMValue, regBitness))))
            {
                // Switches to the Client options path only if that key exists. Otherwise the
                // numbered path stays selected, the value test below finds nothing, and the method
                // returns false.
                if (RegKeyUtil.HKLMExists(@"SOFTWARE\Interwoven\Worksite\Client\Common\Options", regBitness))
                {
                    xWorkSiteKey = @"SOFTWARE\Interwoven\Worksite\Client\Common\Options";
                }
            }

            // Trace: the numbered key is missing, and the Client key holds Use Hosted DM = Y. The
            // path switches to Client, the value exists, Y lowercases to y, and the result is
            // true. If the numbered key holds n, that path is kept and false returns without
            // consulting the Client key.
            if (RegKeyUtil.HKLMValueExists(xWorkSiteKey, xUseHostedDMValue, regBitness))
            {

                // Lowercasing lets Y and y both count. Other text such as yes or 1 does not match
                // and yields false.
                if (RegKeyUtil.GetLocalMachineString(xWorkSiteKey, xUseHostedDMValue, regBitness).ToLower() == "y")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Reached when the chosen path lacks the value, so a machine with no hosted flag
            // anywhere is treated as non-hosted.
            return false;
        }

        /// <summary>
        /// Takes no Bitness and passes no view to the CurrentUser range helper. The description
        /// recommends 512, which is GreenValue, and 2000 is YellowValue.
        /// </summary>
        internal static HealthCheck CheckMaximumRows()
        {

            // Type RegistryRange goes with the range helpers, as it does for every range check in
            // this class, and Type Registry goes with the single-value helpers. Keep the two in
            // step when moving a check from one kind to the other.
            return CurrentUserUInt32RangeCheck(new HealthCheck
            {

                Summary = "Maximum Rows",
                Description = "The Maximum Rows setting controls the maximum number of items listed in DeskSite and FileSite after a user performs a document search. For example, there may be 5000 documents that match the search criteria; but, if you set Maximum Rows to 1000, the search only returns 1000 documents in the results. The results returned in the search also depend on the Work Server setting: Sort Order Mask. We recommend setting the Maximum Rows registry setting to 512 for DeskSite and FileSite for optimal performance returning search results in the client grid. Increasing this value might increase the time required to display search results for a user.",
                Type = HealthCheckType.RegistryRange,
                TechNote = "112016-3509",
                TechNoteLink = "https://help.example/hc/en-us/articles/115003631388-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\Common\General\Display Defaults",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\Common\General\Display Defaults",
                RegistryValue = "Maximum Rows",
                GreenValue = "512",
                YellowValue = "2000",
                RedValue = "-1"
            });
        }


        /// <summary>
        /// Shares hive, key path, category and thresholds with CheckMaximumRows and differs only in
        /// value name and description. Here the same 512 and 2000 limits apply to folder listings
        /// instead of search results.
        /// </summary>
        internal static HealthCheck CheckMaxRowsNonSearch()
        {
            return CurrentUserUInt32RangeCheck(new HealthCheck
            {

                Summary = "MaxRowsNonSearch",
                Description = "The MaxRowsNonSearch setting controls the maximum number of items a user sees when clicking on an daldaTia Work folder in DeskSite and FileSite. For example there may be 20,000 documents in a folder; but, if you set MaxRowsNonSearch to 1000, DeskSite and FileSite show 1000 documents to the user. The files visible to the user depend on the Work Server setting: Sort Order Mask. We recommend setting the MaxRowsNonSearch registry setting to 512 for optimal performance when clicking folders in the DeskSite and FileSite navigation tree. Increasing this value might increase the time required to display the contents of a folder.",
                Type = HealthCheckType.RegistryRange,
                TechNote = "112016-3509",
                TechNoteLink = "https://help.example/hc/en-us/articles/115003631388-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\Common\General\Display Defaults",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\Common\General\Display Defaults",
                RegistryValue = "MaxRowsNonSearch",
                GreenValue = "512",
                YellowValue = "2000",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// GreenValue 1 matches the description's recommendation to defer the server connection
        /// until needed; 0, connecting at application start, is only Yellow.
        /// </summary>
        internal static HealthCheck CheckDelayedLogin(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            // Reads under the Integration options key rather than Common options, as do the
            // file-opening, upload and zero-byte checks further down.
            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "DelayedLogin",
                Description = "The DelayedLogin setting separates the daldaTia Work login process from the application startup process for integrated applications such as Microsoft Word and Excel. With this setting enabled, the daldaTia Work integration waits until a user performs specific actions before connecting to your daldaTia Work system. The connection is established on demand when a user performs an action such as saving a document to daldaTia Work. The DelayedLogin functionality directly impacts usability and performance. We recommend setting DelayedLogin to a value of 1, since this bypasses the process of connecting to Work Server when opening integrated applications such as Microsoft Word and Microsoft Excel.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3046",
                TechNoteLink = "https://help.example/hc/en-us/articles/208107918-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "DelayedLogin",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, xRegBitness);
        }


        /// <summary>
        /// Recommends 1, automation instead of DDE. CheckUseAutomationOverDDE935 reads the very
        /// same value with Green and Yellow swapped, so a stored value equal to one method's
        /// GreenValue equals the other's YellowValue.
        /// </summary>
        internal static HealthCheck CheckUseAutomationOverDDE(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "UseAutomationOverDDE",
                Description = "Dynamic Data Exchange (DDE) is a method available in Microsoft Windows that allows applications to communicate with one another. Performance issues may occur, especially in Citrix environments,  when using DDE to open Microsoft Office files from daldaTia Work. The UseAutomationOverDDE registry setting controls the use of Windows Automation to open files from DeskSite and FileSite instead of using DDE. We recommend setting UseAutomationOverDDE to a value of 1 to use Windows Automation to avoid performance issues or delays when opening Microsoft Word, Excel, and PowerPoint files. Please note that Local Application configurations in DeskSite and FileSite override this registry setting.",
                Type = HealthCheckType.Registry,
                TechNote = "32019-4821",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021647894-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "UseAutomationOverDDE",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, xRegBitness);
        }


        /// <summary>
        /// Variant whose description recommends 0 because newer clients open files with a shell
        /// command. Summary, key, value name and reference are identical to
        /// CheckUseAutomationOverDDE, so only the description and the Green/Yellow pair tell the
        /// two apart in results.
        /// </summary>
        internal static HealthCheck CheckUseAutomationOverDDE935(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "UseAutomationOverDDE",
                Description = "Dynamic Data Exchange (DDE) and Windows Automation are methods available in Microsoft Windows that were previously recommended for opening Microsoft Word, Excel, and PowerPoint files from daldaTia Work. Starting with version 9.3.5, DeskSite and FileSite use the Windows Shell command to open files from daldaTia Work. This method prevents performance issues and file open failures that might occur when using the  DDE or Windows Automation method. We recommend setting UseAutomationOverDDE to a value of 0 (zero) with version 9.3.5 and later versions of DeskSite and FileSite. Please note that Local Application configurations in DeskSite and FileSite override this registry setting.",
                Type = HealthCheckType.Registry,
                TechNote = "32019-4821",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021647894-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "UseAutomationOverDDE",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            }, xRegBitness);
        }


        /// <summary>
        /// Pairs with the newer UseAutomationOverDDE variant: here 1 turns shell open on and is
        /// Green, while that check expects 0. Both are read from the same Integration options key
        /// and view.
        /// </summary>
        internal static HealthCheck CheckEnableShellOpen(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "EnableShellOpen",
                Description = "Dynamic Data Exchange (DDE) and Windows Automation are methods available in Microsoft Windows that were previously recommended for opening files from daldaTia Work. Starting with version 9.3.5, DeskSite and FileSite use the Windows Shell command to open files from daldaTia Work. This method prevents performance issues and file open failures that might occur when using the  DDE or Windows Automation method. The EnableShellOpen registry setting controls the use of the Windows Shell command to open files from daldaTia Work. We recommend setting EnableShellOpen to a value of 1 with version 9.3.5 and later versions of DeskSite and FileSite. Please note that Local Application configurations in DeskSite and FileSite override this registry setting.",
                Type = HealthCheckType.Registry,
                TechNote = "72018-4732",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021837313-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "EnableShellOpen",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, xRegBitness);
        }


        /// <summary>
        /// Here 1 is the value the description calls harmful for stored emails, so it sits in
        /// RedValue rather than Yellow. 0 is Green, and the Yellow slot holds -1. The category is
        /// UnexpectedBehavior.
        /// </summary>
        internal static HealthCheck CheckUseSimpleMapi(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "UseSimpleMapi",
                Description = "The UseSimpleMapi registry setting controls whether the Microsoft Outlook Simple Mapi function is used for emails in daldaTia Work. Setting UseSimpleMapi to a value of 1 causes problems such as the removal of email bodies and signatures from emails stored in daldaTia Work. We recommend setting the UseSimpleMapi value to 0 (zero).",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4852",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021790874-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\Common\Options",
                RegistryValue = "UseSimpleMapi",
                GreenValue = "0",
                YellowValue = "-1",
                RedValue = "1"
            }, xRegBitness);
        }


        /// <summary>
        /// HKLM range check. The description gives 250 as the default list size, which is
        /// GreenValue, and 500 is YellowValue; raising the limit is described as a possible
        /// performance cost.
        /// </summary>
        internal static HealthCheck CheckMaxSelectionRows(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32RangeCheck(
                 new HealthCheck
                 {

                     Summary = "MaxSelectionRows",
                     Description = "On profile form dialogs including the Search, Edit Profile, New Document, and New Version profile dialogs, validated fields offer a list menu from which a user can select a value. Examples of validated fields include: Author, Class, and Type. By default, the maximum number of items loaded in the value lists is 250 items. The MaxSelectionRows registry setting lets you increase or decrease the maximum number of items displayed by DeskSite and FileSite. Keep in mind that increasing this value might negatively impact performance.",
                     Type = HealthCheckType.RegistryRange,
                     TechNote = "12015-3072",
                     TechNoteLink = "https://help.example/hc/en-us/articles/208807457-healthcheck",
                     Category = HealthCheckCategory.Performance,
                     RegistryHive = "HKLM",
                     RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                     CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                     RegistryValue = "MaxSelectionRows",
                     GreenValue = "250",
                     YellowValue = "500",
                     RedValue = "-1"
                 }, xRegBitness);
        }


        /// <summary>
        /// Green is 1, the default described as uploading on first save. 0 defers upload until
        /// close and is only Yellow because the description presents it as an allowed trade for
        /// network performance.
        /// </summary>
        internal static HealthCheck CheckAlwaysUploadNewDocuments(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            // The path spells integration in lowercase, which still matches the Integration
            // options key used by the other checks, since registry names ignore case.
            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "AlwaysUploadNewDocuments",
                Description = "The AlwaysUploadNewDocuments registry setting controls whether a file is uploaded to your daldaTia Work file server immediately after performing a Save operation in an integrated application, such as Microsoft Word, or after closing the file's application. By default, AlwaysUploadNewDocuments is set to a value of 1, which results in files immediately being  uploaded to your daldaTia Work file server when first being saved in an integrated application. This is especially important in Citrix environments to avoid lost file edits if a user's Citrix session drops. However, if network performance is an issue in your environment, this behavior can be altered to increase performance when saving documents from integrated applications. Switching AlwaysUploadNewDocuments to a value of 0 (zero) only uploads files to your daldaTia Work file server when performing a Close operation.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3028",
                TechNoteLink = "https://help.example/hc/en-us/articles/208807197-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\integration\Options",
                RegistryValue = "AlwaysUploadNewDocuments",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, xRegBitness);
        }

        /// <summary>
        /// CurrentUser string check with no view. y is Green, n is Red, and the Yellow slot holds
        /// the text N/A, the same layout used by the other y/n checks whose unwanted value is Red.
        /// </summary>
        internal static HealthCheck CheckDoNotUseWildCards()
        {

            return CurrentUserStringValueCheck(new HealthCheck
            {

                Summary = "Do not use wild cards",
                Description = "The Do not use wild cards registry setting controls whether DeskSite and FileSite automatically include wildcard characters with your search criteria when performing file name searches. Using wildcard characters can significantly impact search results and search performance and are best used only when necessary by manually adding them to your search criteria. We recommend setting Do not use wild cards to a value of Y.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3114",
                TechNoteLink = "https://help.example/hc/en-us/articles/208108498-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Advanced Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Advanced Options",
                RegistryValue = "Do not use wild cards",
                GreenValue = "y",
                YellowValue = "N/A",
                RedValue = "n"
            });
        }

        /// <summary>
        /// Same y / N/A / n layout as CheckDoNotUseWildCards, but this one reads a machine-wide
        /// value under HKLM Options through the chosen view.
        /// </summary>
        internal static HealthCheck CheckRestrictLeadingWildcardDescriptionSearch(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineStringValueCheck(new HealthCheck
            {
                Summary = "RestrictLeadingWildcardDescriptionSearch",
                Description = "The RestrictLeadingWildcardDescriptionSearch registry setting controls whether DeskSite and FileSite allow the use of a leading wildcard characters in a user's Description field search criteria, or if the applications automatically eliminate the leading wildcard when executing a search. Searches with leading wildcard characters can impact search results and search performance. We recommend setting RestrictLeadingWildcardDescriptionSearch to Y.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3032",
                TechNoteLink = "https://help.example/hc/en-us/articles/208807227-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "RestrictLeadingWildcardDescriptionSearch",
                GreenValue = "y",
                YellowValue = "N/A",
                RedValue = "n"
            }, xRegBitness);
        }

        /// <summary>
        /// One of the two checks in the Checkin category, alongside CheckZeroByteGate. It reads
        /// from HKCU, so it takes no view, and 1, which enables the orphaned-document alert, is
        /// Green.
        /// </summary>
        internal static HealthCheck CheckOrphanedDocs()
        {
            // The description is a regular string literal, so the doubled backslash in the default
            // folder path is displayed as a single backslash.
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {

                Summary = "Check For Orphaned Docs",
                Description = "When a user edits a document checked out from daldaTia Work, they are editing a local copy of the document that the daldaTia Work desktop application downloads to a folder named the NrPortbl folder, (default folder location is C:\\NrPortbl). Once the user checks the document back in to daldaTia Work, the application removes the local copy from the NrlPortbl folder. If a user has local copies of daldaTia Work documents left in their NrPortbl folder, and the documents are not checked out to the user from daldaTia Work, the documents are considered orphaned documents. The Check for Orphaned Documents on Startup/Exit setting provides the option for DeskSite and FileSite to notify the user with an alert message if orphaned documents exist in their NrPortbl folder. We recommend setting the Check For Orphaned Docs registry setting to a value of 1 to notify users when orphaned documents exist, so they can review the documents and import them into daldaTia Work if necessary.",
                Type = HealthCheckType.Registry,
                TechNote = "12005-3034",
                TechNoteLink = "https://help.example/hc/en-us/articles/208107858-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Advanced Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Advanced Options",
                RegistryValue = "Check For Orphaned Docs",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// RegistryKey and CustomRegistryKey are the same KeyView\General path, outside the Client
        /// and numbered subtrees, so both paths point at one location. 0 is Green and 1 is Red.
        /// </summary>
        internal static HealthCheck CheckUseHiFiDocVe(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {

                Summary = "UseHiFiDocVe",
                Description = "The UseHiFiDocVe registry setting is a legacy configuration option that controls document preview behavior in DeskSite and FileSite. We recommend setting UseHiFiDocVe to a value of 0 to disable this option as it is no longer in use.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4844",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021791114-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\KeyView\General",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\KeyView\General",
                RegistryValue = "UseHiFiDocVe",
                GreenValue = "0",
                YellowValue = "-1",
                RedValue = "1"
            }, xRegBitness);
        }

        /// <summary>
        /// Reads a machine-wide value under the Advanced Options key, which the two HKCU checks
        /// above read per user. n is Green, keeping the login behaviour the description recommends,
        /// and y is Red.
        /// </summary>
        internal static HealthCheck CheckUpdateDatabaseFormsCaptions(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineStringValueCheck(new HealthCheck
            {

                Summary = "Update Database Forms And Captions",
                Description = "To optimize user login speed, DeskSite and FileSite do not always download the customizable application dialogs when a user logs in to daldaTia Work. The Update Database Forms and Captions registry setting provides the option to force the application to download all daldaTia Work dialogs every time a user logs in with DeskSite or FileSite. We recommend setting Update Database Forms and Captions to a value of N to leverage the default behavior, which is intended to avoid impacting the user login experience.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3050",
                TechNoteLink = "https://help.example/hc/en-us/articles/208807297-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Advanced Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Advanced Options",
                RegistryValue = "Update Database Forms And Captions",
                GreenValue = "n",
                YellowValue = "N/A",
                RedValue = "y"
            }, xRegBitness);
        }

        /// <summary>
        /// Range check in milliseconds. GreenValue 5000 is the top of the recommended 1000 to 5000
        /// span, and YellowValue is 10000. Per the description the wait applies per database, so
        /// 5000 with three databases can mean 15 seconds before the prompt.
        /// </summary>
        internal static HealthCheck CheckServerTimeOut(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32RangeCheck(new HealthCheck
            {
                Summary = "Server TimeOut",
                Description = "When a user opens Microsoft Outlook with FileSite configured to automatically connect to daldaTia Work, FileSite attempts to establish a connection for a specified amount of time. If FileSite cannot connect to daldaTia Work, a prompt appears to notify the user. The Server TimeOut registry setting controls the amount of time FileSite continues trying to connect before prompting the user. This setting provides flexibility to meet individual network connection requirements. For example, if Server TimeOut is set to a value of 5000 (set in milliseconds) for a user working from home and not connected through a virtual private network (VPN), FileSite will try to establish a connection to daldaTia Work for up to 5 seconds before notifying the user to take action. The user can connect to your VPN and click Retry or click Cancel to only use Outlook without FileSite functionality. We recommend setting Server TimeOut to a value from 1000 to 5000, which equates to 1 to 5 seconds. Please note that the Server TimeOut setting applies to each daldaTia Work database connection used in your system. If you set Server TimeOut to a value of 5000 and you have 3 daldaTia Work databases, a user might have to wait up to 15 seconds before they are prompted with a connection notification.",
                Type = HealthCheckType.RegistryRange,
                TechNote = "32019-4833",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021990753-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "Server TimeOut",
                GreenValue = "5000",
                YellowValue = "10000",
                RedValue = "-1"
            }, xRegBitness);
        }

        /// <summary>
        /// 0 keeps the notification before switching to Portable mode and is Green; 1 suppresses it
        /// and is Yellow. The category is UnexpectedBehavior because the effect is a silent mode
        /// change rather than slowness.
        /// </summary>
        internal static HealthCheck CheckSuppressUserConnectionPrompt(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "SuppressUserConnectionPrompt",
                Description = "If DeskSite or FileSite cannot establish a connection to daldaTia Work, both applications include the option to switch to Portable mode. daldaTia Portable allows you to work offline if you do not have OffSite, and it allows you to check out documents from a library to a directory on your local machine, so that you can work on them when disconnected from your network, and then check them in when you reconnect to daldaTia Work. The SuppressUserConnectionPrompt registry setting controls whether the application notifies a user when switching to Portable mode in the event a connection to daldaTia Work fails. We recommended setting SuppressUserConnectionPromptto a value of 0 to notify user that no connection is available before switching to Portable mode.",
                Type = HealthCheckType.Registry,
                TechNote = "32019-4832",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021791034-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "SuppressUserConnectionPrompt",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            }, xRegBitness);
        }

        /// <summary>
        /// Results appear under the Summary NoZeroByteCreation, which is also the value read. 1
        /// enables the newer save logic and is Green; 0, described as the default, is Yellow, and
        /// the description asks for testing with Office add-ins before enabling it.
        /// </summary>
        internal static HealthCheck CheckZeroByteGate(Bitness bitness)
        {
            var xRegBitness = RegistryView.Default;
            xRegBitness = (bitness == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32);

            return LocalMachineUInt32ValueCheck(new HealthCheck
            {
                Summary = "NoZeroByteCreation",
                Description = "DeskSite and FileSite 9.3.6 (build 9.3.6.75) and later offer enhanced Save logic to address intermittent creation of zero-byte and one-byte files when saving new documents and new document versions into daldaTia Work. The NoZeroByteCreation registry setting controls whether the new Save logic is enabled or disabled; the setting is disabled by default. Enabling this setting affects the Save logic, so we recommend testing it carefully with all templates, macros, and add-ins across your Microsoft Office applications prior to enabling this in your production environment.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4840",
                TechNoteLink = "https://help.example/hc/en-us/articles/360021790914-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "NoZeroByteCreation",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, xRegBitness);
        }

    }
}
