namespace SupportToolLib.Models.v2
{
    public class FileSite : Client
    {
    }
}
