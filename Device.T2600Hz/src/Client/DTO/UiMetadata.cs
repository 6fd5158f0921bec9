namespace Device.T2600Hz.Client.DTO;

// The "ui_metadata" block of a device document; no field of it is read.
public class UiMetadata
{
}
