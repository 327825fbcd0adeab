/*
 * Holds a single download token as the cached value for device-list Excel exports.
 */
namespace Ixtetor.Galralin.IdentityDevice.Devices;

[Serializable]
public class MyDeviceExcelDownloadTokenCacheItem
{
    public string Token { get; set; } = null!;
}
