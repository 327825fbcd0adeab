/*
 * Holds the token the Excel export input must send back in DownloadToken.
 */
namespace Ixtetor.Galralin.IdentityDevice.Shared;

public class DownloadTokenResultDto
{
    public string Token { get; set; } = "";
}
