/*
 * The platforms the app runs on, as held in AppData.ApplicationPlatform.
 */
namespace Foundation.Core.BusinessLayer.Configuration
{
    public enum EnumPlatform
    {
        Android,
        iOS
    }
}
