namespace IXVEVO.PSA.SmartPrintingInstaller.Utils
{
    /// <summary>
    /// Const values compile into callers, so edits need those callers rebuilt.
    /// </summary>
    public static class Constants
    {
        public const string ApplicationName1 = "AD2F1837.HPPrinterDriver";
        public const string ApplicationName2 = "BD7E993C.HPPSAControl";
    }
}
