namespace XRite.DeviceServices { }
