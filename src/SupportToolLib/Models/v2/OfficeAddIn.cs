/*
 * Holds data about one Office add-in and has no behaviour of its own: identifier, names,
 * description, LoadBehavior number, manifest and host application.
 */
namespace SupportToolLib.Models.v2
{
    public class OfficeAddIn
    {
        public string Identifier { get; set; }
        public string FriendlyName { get; set; }
        public string Description { get; set; }
        public int LoadBehavior { get; set; }
        public string Manifest { get; set; }
        public OfficeApplication Application { get; set; }
    }
}
