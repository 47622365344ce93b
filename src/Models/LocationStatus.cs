namespace DalvoVel.Models
{
    /// <summary>
    /// Status of a device location
    /// </summary>
    public enum LocationStatus
    {
        /// <summary>
        /// First member, so it is the default of any unset LocationStatus.
        /// </summary>
        Unknown,
        Known,
        DeviceIncapable,
        GPSDisabled,
        PermissionNotGranted
    }
}
