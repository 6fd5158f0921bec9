using System.Collections.Immutable;
using UC.Model;

#if CSHARP_14
namespace IXRIRIX.Common;
#else
namespace IXRIRIX.Common
{
#endif
#pragma warning disable SA1402
#pragma warning disable SA1403
#pragma warning disable SA1401
    public class UsbDeviceProfileHelper
    {
        public static readonly UsbDeviceProfile[] UsbDeviceProfiles = new UsbDeviceProfile[]
        {
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0516, ProductName = "SOLLEVO XBar U50", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBAR_U50, Manufacturer = UcManufacturer.SolleVo },            // XBARU50  VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0479, ProductName = "SOLLEVO XBar U50", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_XBAR_U50, Manufacturer = UcManufacturer.SolleVo },            // XBARU50  AMIC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0513, ProductName = "SOLLEVO XBar W70", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBAR_W70, Manufacturer = UcManufacturer.SolleVo },            // XBARW70  VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0476, ProductName = "SOLLEVO XBar W70", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_XBAR_W70, Manufacturer = UcManufacturer.SolleVo },            // XBARW70  AMIC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0F6A, ProductName = "TCP20T", DeviceModel = UcDeviceModel.TCP20T, Manufacturer = UcManufacturer.Other },            // TCP20T   VC5           // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0FF6, ProductName = "TCP20T", DeviceModel = UcDeviceModel.TCP20T, Manufacturer = UcManufacturer.Other },            // TCP20T   VC5           // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0F75, ProductName = "TCP30T", DeviceModel = UcDeviceModel.SOLLEVO_TCP30T, Manufacturer = UcManufacturer.SolleVo },            // TCP30T/LT/S  VC        // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0F83, ProductName = "TCP33T", DeviceModel = UcDeviceModel.SOLLEVO_TCP33T, Manufacturer = UcManufacturer.SolleVo },            // TCP33T/LT/S  VC        // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0F84, ProductName = "TCP31T", DeviceModel = UcDeviceModel.SOLLEVO_TCP31T, Manufacturer = UcManufacturer.SolleVo },            // TCP31T  VC             // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0470, ProductName = "XBoard V7", IsAudio = true, DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 AMIC          // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0526, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0527, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x052A, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x052B, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x052C, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x052F, ProductName = "XBoard V7", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7  , Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 VC            // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x052E, ProductName = "XBoard V7 BYOD", DeviceModel = UcDeviceModel.SOLLEVO_XBOARD_V7_BYOD, Manufacturer = UcManufacturer.SolleVo },            // XBOARDV7 BYOD          // no longer supported.
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0523, ProductName = "SOLLEVO UC P30", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_P30, Manufacturer = UcManufacturer.SolleVo                    },  // UCP30    VC  
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA040, ProductName = "SyvoMex UMC211T", IsCamera = true , DeviceModel = UcDeviceModel.SYVOMEX_UMC211T, Manufacturer = UcManufacturer.SyvoMex},            // UMC211T  VC 
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x040F, ProductName = "SOLLEVO UC BM35", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_UC_BM35_20240305, Manufacturer = UcManufacturer.SolleVo },    // UCBM35   AMIC 2024-03-05
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0455, ProductName = "SOLLEVO UC BM45", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_UC_BM45, Manufacturer = UcManufacturer.SolleVo },            // UCBM45   AMIC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0509, ProductName = "SOLLEVO UC W21" , IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_W21, Manufacturer = UcManufacturer.SolleVo },            // UCW21    VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0507, ProductName = "SOLLEVO UC W21" , IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_W21_V2, Manufacturer = UcManufacturer.SolleVo },            // UCW21    VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0511, ProductName = "SOLLEVO UC W31" , IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_W31, Manufacturer = UcManufacturer.SolleVo },            // UCW31    VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0506, ProductName = "SOLLEVO UC M31" , IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_M31        , Manufacturer = UcManufacturer.SolleVo },            // UCM31    VC
            new UsbDeviceProfile { VendorId = 0x2245, ProductId = 0x1221, ProductName = "SOLLEVO UC M31(Upgrade)" , IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_M31, Manufacturer = UcManufacturer.SolleVo },            // UC M31 ISP
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x040E, ProductName = "SOLLEVO UC S07", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_UC_S07, Manufacturer = UcManufacturer.SolleVo },            // UCS07    AMIC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x051F, ProductName = "SOLLEVO UC S07", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_S07, Manufacturer = UcManufacturer.SolleVo },            // UCS07    VC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x0408, ProductName = "SOLLEVO UC S15", IsAudio  = true, DeviceModel = UcDeviceModel.SOLLEVO_UC_S15, Manufacturer = UcManufacturer.SolleVo },            // UCS15    AMIC
            new UsbDeviceProfile { VendorId = 0x1FE7, ProductId = 0x051E, ProductName = "SOLLEVO UC S15", IsCamera = true , DeviceModel = UcDeviceModel.SOLLEVO_UC_S15, Manufacturer = UcManufacturer.SolleVo },         /* UCS15 VC 0x051E*/
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA032, ProductName = "SyvoMex UMB202 Concam", IsAudio  = true, DeviceModel = UcDeviceModel.SYVOMEX_UMB202, Manufacturer = UcManufacturer.SyvoMex },   // UMB_UCA1 AMIC
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA033, ProductName = "SyvoMex UMB202 Concam", IsCamera = true , DeviceModel = UcDeviceModel.SYVOMEX_UMB202, Manufacturer = UcManufacturer.SyvoMex},   // UMB_UCA1 VC/OTA
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA031, ProductName = "MRC1010", DeviceModel = UcDeviceModel.SYVOMEX_MRC1010, Manufacturer = UcManufacturer.SyvoMex }, /*?????? Normal Upgrade Mode*/            // ucmrc1010 normal mode which has no tinyframe happen, but force it to have it.
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA030, ProductName = "MRC1010", DeviceModel = UcDeviceModel.SYVOMEX_MRC1010, Manufacturer = UcManufacturer.SyvoMex }, /*?????? Boot loader Mode*/                // ucmrc1010 boot mode which has no tinyframe happen, but force it to have it.
            new UsbDeviceProfile { VendorId = 0x0543, ProductId = 0xA041, ProductName = "SyvoMex UMS301T", IsAudio  = true, DeviceModel = UcDeviceModel.SYVOMEX_UMS301T, Manufacturer = UcManufacturer.SyvoMex },    // UMS_UCA1 AMIC
        };
    }
#if CSHARP_14
#else
}
#endif
