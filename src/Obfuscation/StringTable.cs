namespace fSxStKlmqHyEdGRUYu
{
    // The string table of the obfuscator that hid the launcher's own strings. It is here only so
    // that the build holds: it decodes nothing and returns no text.
    internal static class m4bpguG5abU260W8Ln
    {
        public static string iAGT7PZUW(int _id)
        {
            return string.Empty;
        }
    }
}
