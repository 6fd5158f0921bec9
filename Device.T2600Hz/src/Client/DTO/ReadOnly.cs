namespace Device.T2600Hz.Client.DTO;

// The "_read_only" block of a device document; no field of it is read.
public class ReadOnly
{
}
