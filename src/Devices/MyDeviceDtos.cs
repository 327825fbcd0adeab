/*
 * Input and output shapes for the current user's device operations. MyDeviceExcelDto is the row
 * shape the export is read back as, and MyDeviceDto adds the record Id. GetMyDevicesInput mirrors
 * the repository's list filters and paging, and the export input adds the download token. The
 * set-main input and output carry the request id and concurrency stamp from the request step into
 * the confirming step.
 */
namespace Ixtetor.Galralin.IdentityDevice.Devices;

public class MyDeviceExcelDto
{
    public string DeviceId { get; set; } = "";

    public string Name { get; set; } = "";

    public string Os { get; set; } = "";

    public string Model { get; set; } = "";

    public string Type { get; set; } = "";

    public bool IsActive { get; set; }

    public bool IsMain { get; set; }

    public DateTime CreationTime { get; set; }
}

public class MyDeviceDto : MyDeviceExcelDto
{
    public Guid Id { get; set; }
}

public class GetMyDevicesInput
{
    public string? FilterText { get; set; }

    public string? DeviceId { get; set; }

    public string? Name { get; set; }

    public string? Os { get; set; }

    public string? Model { get; set; }

    public string? Type { get; set; }

    public bool? IsActive { get; set; }

    public DateTime? FromDate { get; set; }

    public DateTime? ToDate { get; set; }

    /// <summary>
    /// An order string such as "DeviceId desc".
    /// </summary>
    public string? Sorting { get; set; }

    public int SkipCount { get; set; }

    /// <summary>
    /// The page size is 10 rows unless the caller sets one.
    /// </summary>
    public int MaxResultCount { get; set; } = 10;
}

public class MyDeviceExcelDownloadDto : GetMyDevicesInput
{
    /// <summary>
    /// Must equal the Token from the download-token call; the tests expect any other value to fail
    /// with GalralinAuthorizationException.
    /// </summary>
    public string DownloadToken { get; set; } = "";
}

public class UpdateDeviceApnTokenInput
{
    /// <summary>
    /// The device's own DeviceId, not its record id.
    /// </summary>
    public string Id { get; set; } = "";

    public string? ApnToken { get; set; }
}

public class UpdateDeviceApnTokenByIdInput
{
    /// <summary>
    /// The record id, unlike UpdateDeviceApnTokenInput.Id.
    /// </summary>
    public Guid Id { get; set; }

    public string? ApnToken { get; set; }
}

public class UpdateDeviceInput;

/// <summary>
/// RequestId and ConcurrencyStamp are echoed from SetMainDeviceOutput, and Code is the six-digit
/// code pushed to the main device.
/// </summary>
public class SetMainDeviceInput
{
    public Guid RequestId { get; set; }

    public string Code { get; set; } = "";

    public string ConcurrencyStamp { get; set; } = "";
}

public class SetMainDeviceOutput
{
    public Guid RequestId { get; set; }

    public string ConcurrencyStamp { get; set; } = "";
}
