/*
 * Business errors of the device feature, each with a fixed code that the host prints;
 * DeviceRequiredException takes its code from the thrower, and the tests expect "403" there.
 */
using Ixtetor.Galralin.Domain.Entities;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

public class MainDeviceDeactivateException(Guid id) : BusinessException("IdentityDevice:MainDeviceDeactivate", $"The main device {id} cannot be deactivated.");

public class MainDeviceDeleteException(Guid id) : BusinessException("IdentityDevice:MainDeviceDelete", $"The main device {id} cannot be deleted.");

public class DeviceRequiredException(string code) : BusinessException(code, "This needs your active main device.");

public class MyDeviceActivationDisabledException() : BusinessException("IdentityDevice:MyDeviceActivationDisabled", "Device activation is turned off.");
