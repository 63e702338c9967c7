namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>The firmware update's steps, in the order they run.</summary>
    public enum FirmwareUpdateSteps
    {
        Enter,
        SaveRtdb,
        Restart,
        Clean,
        Copy,
        DisconnectUSB,
        PowerOff,
        Updating,
        ConnectUSB,
        LoadRtdb,
        Finish
    }
}
