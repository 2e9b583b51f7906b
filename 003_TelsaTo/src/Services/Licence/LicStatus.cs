/*
 * Works out a licence type by decrypting the licence key and checking it against the serial
 * number. The constructor runs ChekLicence once, and a caller may change LicenceKey and run it
 * again.
 */
using System;
using Lanrivo;

 

namespace TelsaTo.Services.Licence
{
    public sealed class LicStatus
    {
        public string SerialNumber { get; set; }
        public string LicenceKey { get; set; }
        public DateTime ValidUntil { get; set; }

        public LicenceType LicenceType { get; set; }

 
        public LicStatus(string serialNumber, string licenceKey)
        {
            SerialNumber = serialNumber;
            LicenceKey = licenceKey;
            LicenceType = ChekLicence();
        }
        public LicenceType ChekLicence()
        {
            try
            {
                var ss = Crypto.Decrypt(LicenceKey);

                // The plaintext is read as comma-separated fields: type, expiry date, serial. With
                // fewer than three fields, splitdata[2] throws, and the catch turns that into
                // Error.
                var splitdata = ss.Split(',');

                // A serial that does not match returns WrongSn and leaves ValidUntil unchanged.
                if (SerialNumber == splitdata[2])
                {
                    // ValidUntil is set before the type is checked, so an unknown type still
                    // records the date. DateTime.Parse uses the current culture.
                    DateTime dt = DateTime.Parse(splitdata[1]);
                    ValidUntil = dt;

                    switch (splitdata[0])
                    {
                        case "Trial":
                            return LicenceType.Trial;
                        case "Full":
                            return LicenceType.Full;
                        case "ASK":
                            return LicenceType.Ask;
                        default:
                            return LicenceType.Error;
                    }
                }
            }
            catch (Exception)
            {
                return LicenceType.Error;
            }

            return LicenceType.WrongSn;

        }
    }
}
