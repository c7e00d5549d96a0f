/*
 * Exposes boolean flags built from the device's Android major version and manufacturer string,
 * plus a localized device description. Views can bind to these to show the GPS instructions that
 * match the phone.
 */
using BravoLia.Runner.Commons.Abstractions;
using System;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class MainGpsUserGuideViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected through the constructor and read by every property below.
        /// </summary>
        IDeviceInformation _deviceInformation;
        public MainGpsUserGuideViewModel(IDeviceInformation deviceInformation) : base("GpsUserGuide.json") {
            _deviceInformation = deviceInformation;
        }

        /// <summary>
        /// Passes the manufacturer as format argument 0 and the Android major version as argument 1
        /// to the localized "YourPhone" text.
        /// </summary>
        public string DeviceDescription => string.Format(TextSource.GetText("YourPhone"), _deviceInformation.DeviceManufacturer, _deviceInformation.AndroidMajorVersion);

        /// <summary>
        /// Version flags test exact major numbers. Version 8, for example, makes IsAndroid89,
        /// IsAndroid6789, IsAndroid789, IsAndroid678 and IsAndroid8 true, while version 10 makes
        /// them all false.
        /// </summary>
        public bool IsAndroid9 => _deviceInformation.AndroidMajorVersion == 9;

        public bool IsAndroid89 => _deviceInformation.AndroidMajorVersion == 8 || _deviceInformation.AndroidMajorVersion == 9;//8 or 9

        public bool IsAndroid6789 => _deviceInformation.AndroidMajorVersion == 6 || _deviceInformation.AndroidMajorVersion == 7 || _deviceInformation.AndroidMajorVersion == 8 || _deviceInformation.AndroidMajorVersion == 9;//6 or 7 or 8 or 9

        public bool IsAndroid789 => _deviceInformation.AndroidMajorVersion == 7 || _deviceInformation.AndroidMajorVersion == 8 || _deviceInformation.AndroidMajorVersion == 9;//7 or 8 or 9

        public bool IsAndroid678 => _deviceInformation.AndroidMajorVersion == 6 || _deviceInformation.AndroidMajorVersion == 7 || _deviceInformation.AndroidMajorVersion == 8;//6 or 7 or 8

        public bool IsAndroid8 => _deviceInformation.AndroidMajorVersion == 8;

        public bool IsAndroid7 => _deviceInformation.AndroidMajorVersion == 7;

        public bool IsAndroid56 => _deviceInformation.AndroidMajorVersion == 5 || _deviceInformation.AndroidMajorVersion == 6;//5 or 6

        /// <summary>
        /// Manufacturer flags lowercase the string and test for a substring, so "HUAWEI" matches. A
        /// null device object or a null or empty manufacturer gives false.
        /// </summary>
        public bool IsHuawei => !String.IsNullOrEmpty(_deviceInformation?.DeviceManufacturer?.ToLower()) && _deviceInformation
            .DeviceManufacturer.ToLower().Contains("huawei");
        /// <summary>
        /// True if the lowercased manufacturer contains any of "nexus", "pixel" or "google"; the
        /// first match wins.
        /// </summary>
        public bool IsNexusPixelGoogle
        {
            get { var val = _deviceInformation?.DeviceManufacturer?.ToLower();
                if (String.IsNullOrEmpty(val)) return false;
                
                if (val.Contains("nexus")) return true;
                if (val.Contains("pixel")) return true;
                if (val.Contains("google")) return true;
                
                return false;
            }
        }
    

        public bool IsOnePlus => !String.IsNullOrEmpty(_deviceInformation?.DeviceManufacturer?.ToLower()) && _deviceInformation
            .DeviceManufacturer.ToLower().Contains("oneplus");

        public bool IsSamsung => !String.IsNullOrEmpty(_deviceInformation?.DeviceManufacturer?.ToLower()) && _deviceInformation
            .DeviceManufacturer.ToLower().Contains("samsung");

        public bool IsSony => !String.IsNullOrEmpty(_deviceInformation?.DeviceManufacturer?.ToLower()) && _deviceInformation
            .DeviceManufacturer.ToLower().Contains("sony");

        public bool IsXiaomi => !String.IsNullOrEmpty(_deviceInformation?.DeviceManufacturer?.ToLower()) && _deviceInformation
            .DeviceManufacturer.ToLower().Contains("xiaomi");
    }
}
