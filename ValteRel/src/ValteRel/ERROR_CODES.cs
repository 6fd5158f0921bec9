namespace ValteRel
{
    // The engine's error results (negative, in the band -90001..-60000) that its callers name.
    public enum ERROR_CODES
    {
        ValteRel_ESESSION_CANNOTHOLD = -60101,
        ValteRel_ESESSION_CANNOTUNHOLD = -60102
    }
}
