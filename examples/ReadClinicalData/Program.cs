// Loads an OPEN clinical data message (the sample by default) and prints what the library reads from it.
// The metadata file it names, and DemographicsPublicIdMapping.xml, are looked up beside this program.

using System;
using System.IO;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;

namespace ReadClinicalData
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no argument the sample message is read from the program's base directory, not
            // the current working directory; only the first argument is used and any others are
            // ignored.
            string messageFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "SampleClinicalData.xml");
            ClinicalDataUtil clinicalDataUtil = new ClinicalDataUtil(new ZLogger());
            // Must be assigned before it can be passed by ref; it is printed only when
            // loadClinicalData returns false.
            string errorMsg = "";
            // File.ReadAllText throws if the path does not exist, so a missing file ends the
            // program with an exception rather than with exit code 1.
            if (!clinicalDataUtil.loadClinicalData(File.ReadAllText(messageFile), ref errorMsg))
            {
                Console.WriteLine(errorMsg);
                // Exit code 1 marks a message the library rejected; 0 is returned only after every
                // field below has printed.
                return 1;
            }

            // These getters are reached only after a successful load.
            Console.WriteLine(clinicalDataUtil.getODM());
            Console.WriteLine(clinicalDataUtil.getSubjectData());
            Console.WriteLine(clinicalDataUtil.getHeaderData());

            Demography demography = clinicalDataUtil.getStandardDemographyObject();
            Console.WriteLine("Standard Demography");
            Console.WriteLine("              lastInitial = " + demography.lastInitial);
            Console.WriteLine("             firstInitial = " + demography.firstInitial);
            Console.WriteLine("            middleInitial = " + demography.middleInitial);
            Console.WriteLine("               patientSsn = " + demography.patientSsn);
            Console.WriteLine("       patientHospitalNbr = " + demography.patientHospitalNbr);
            Console.WriteLine("                ethnicity = " + demography.ethnicity);
            Console.WriteLine("                   gender = " + demography.gender);
            // The custom format prints only the date part with zero-padded month and day; any time
            // of day is dropped.
            Console.WriteLine("       patientDateOfBirth = " + demography.patientDateOfBirth.ToString("yyyy-MM-dd"));
            Console.WriteLine("       countryOfResidence = " + demography.countryOfResidence);
            Console.WriteLine("                  zipCode = " + demography.zipCode);
            // Items are joined with a comma and a space, so two entries print as "first, second"
            // and an empty array leaves nothing after the equals sign.
            Console.WriteLine("                raceArray = " + string.Join(", ", demography.raceArray));
            Console.WriteLine("     methodOfPaymentArray = " + string.Join(", ", demography.methodOfPaymentArray));
            return 0;
        }
    }
}
