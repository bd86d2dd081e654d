/*
 * Groups four 32-bit unsigned words, A through D, as one mutable value.
 */
namespace ZalbeRia.TechMobile.Core.Security
{
    #region NIST_800_22_Test

    internal struct ABCDStruct
    {
        public uint A;

        public uint B;

        public uint C;

        public uint D;
    }

    #endregion
}
