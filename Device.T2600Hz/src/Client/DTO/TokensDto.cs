namespace Device.T2600Hz.Client.DTO;

// The "tokens" block of every response (request rate tokens); no field of it is read.
public class TokensDto
{
}
