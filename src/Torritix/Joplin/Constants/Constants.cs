/*
 * Collects fixed identifier strings as named constants, so other code can refer to each one by
 * name instead of repeating the literal text.
 */
namespace Torritix.Joplin.Constants
{
    public class Constants
    {
        public const string ASSET_TAG_ID = "2";
        public const string PROPERTY_OWNERSHIP_TAG_ID = "32";
        public const string SERVICE_TAG_ID = "35";
        public const string WAKEUP_ON_LAN_ID = "47";
        public const string BOOT_DEVICE_ID = "48";
        public const string BOOT_HDD_ID = "49";
	}
}
