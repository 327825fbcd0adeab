/*
 * One switch, MyDevice.CanActivate, on by default; MyDevice is get-only, so configure its
 * properties.
 */
namespace Ixtetor.Galralin.IdentityDevice;

public class IdentityDeviceOptions
{
    public MyDeviceOptions MyDevice { get; } = new();

    public class MyDeviceOptions
    {
        public bool CanActivate { get; set; } = true;
    }
}
