/*
 * Registers AutoMapper maps from the Device entity to the list DTO and to the Excel row DTO.
 */
using AutoMapper;

namespace Ixtetor.Galralin.IdentityDevice;

public class IdentityDevicePublicApplicationAutoMapperProfile : Profile
{
    public IdentityDevicePublicApplicationAutoMapperProfile()
    {
        CreateMap<Devices.Device, Devices.MyDeviceDto>();
        CreateMap<Devices.Device, Devices.MyDeviceExcelDto>();
    }
}
