/*
 * Holds one patient's demographics as plain public fields, with race and payment method kept as
 * arrays because either may hold several values.
 */
using System;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class Demography
    {
        public String lastInitial = "";
        public String firstInitial = "";
        public String middleInitial = "";
        public String patientSsn = "";
        public String patientHospitalNbr = "";
        public String ethnicity = "";
        public String gender = "";
        public DateTime patientDateOfBirth;
        public String countryOfResidence = "";
        public String zipCode = "";
        public String[] raceArray;
        public String[] methodOfPaymentArray;
    }
}
