using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;


namespace AnnotateDataServices
{
    /// <summary>
    /// Literal Encapsulation of a AntennaModel object, analogous 
    ///  to the design elements of the AntennaModel's NGCR2 data file
    ///  ref: AntennaModelNGCRData.cs
    /// </summary>
    public class AntennaModelNGCRdata
    {
        //Assigend in HW desgin to an array/port
        public string port_array_id;

        //designated in the model's data
        public string port_drive_rod_id;

        // [Hz] => [Hz-Hz]
        public string port_freq_band_info;

        //The band no(subscript) on which model is based
        //  ret_no should be small, e.g. ret_band1, ret_band5
        public byte port_band_no;

        /***********************************************************************************/
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileInt( string Section,string Key,int defValue,string FilePath);

        /// <summary>
        /// Both imports read INI-style sections through the Windows API, so this class only runs on
        /// Windows with a real file path.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString( string Section,string Key,string Default,	StringBuilder RetVal,	int Size,string FilePath);

        /// <summary>
        /// Load NGCR2UID,NGCR2 data file is the model created by ngcr_model_editor.exe
        /// </summary>
        /// <returns></returns>
        public static List<AntennaModelNGCRdata> LoadNGCR2DataFromFile( string ngcr2FileName )
        {
            // Stays null for an empty path or a zero band count, so callers must handle null as
            // well as a filled list.
            List<AntennaModelNGCRdata> ngcr2DataList = null;

            if (string.IsNullOrEmpty(ngcr2FileName) )
            {
                return ( ngcr2DataList );
            }
            //Retrieve the number of bands - as the attached subscript seq number of combiner band[1~5] in the NGCR2 file
            uint num_bands = GetPrivateProfileInt("header", "number of bands", 0, ngcr2FileName);
            // A missing header or key yields the default 0, which skips the loop and returns null.
            if (num_bands > 0)
            {
                ngcr2DataList = new List<AntennaModelNGCRdata>();
            }

            //Compose the individual band data retrieved from the NGCR2
            for (int band_seq = 1; band_seq <= num_bands; band_seq++)
            {
                string section_band_n = string.Format("band{0}", band_seq);

                AntennaModelNGCRdata ngcrData = new AntennaModelNGCRdata();

                // Each value read is cut to 31 characters plus the terminator; longer ids or
                // frequencies arrive truncated.
                StringBuilder retstr = new StringBuilder(32);

                if (GetPrivateProfileString(section_band_n, "array id", "", retstr, 32, ngcr2FileName) > 0)
                {
                    ngcrData.port_array_id = retstr.ToString();
                }

                // The buffer is cleared before each read so an empty result cannot leave the
                // previous key's text behind.
                retstr.Clear();
                if (GetPrivateProfileString(section_band_n, "drive rod id", "", retstr, 32, ngcr2FileName) > 0)
                {
                    ngcrData.port_drive_rod_id = retstr.ToString();
                }
                  
                retstr.Clear();
                //Start with calculating the composed frequency range
                string low_freq = string.Empty;
                string high_freq = string.Empty;

                if (GetPrivateProfileString(section_band_n, "low freq", "", retstr, 32, ngcr2FileName) > 0)
                {
                    low_freq = retstr.ToString();
                }

                retstr.Clear();
                
                if (GetPrivateProfileString(section_band_n, "high freq", "", retstr, 32, ngcr2FileName) > 0)
                {
                    high_freq = retstr.ToString();
                }

                // The range is set only when both ends were read, e.g. low 698 and high 806 give
                // "[698-806]"; otherwise port_freq_band_info stays null.
                if (!string.IsNullOrEmpty(low_freq) && !string.IsNullOrEmpty(high_freq) )
                {
                    ngcrData.port_freq_band_info = string.Format("[{0}-{1}]", low_freq, high_freq);
                }

                //Keep the band no(subscript) assigned to this NGCR's data
                ngcrData.port_band_no = (byte)band_seq;

                // Every band from 1 to the count gets an entry even when its section is missing,
                // leaving its string fields null.
                ngcr2DataList.Add(ngcrData);
            } //for band_seq ...

            return (ngcr2DataList);
        }

        public static string LoadNGCR2AntennaModelNameFromFile(string ngcr2FileName)
        {
            StringBuilder retstr = new StringBuilder(32);

            // The return value is ignored; a missing model key yields an empty string.
            GetPrivateProfileString("header", "model", "", retstr, 32, ngcr2FileName);
            return retstr.ToString();
        }

        /// <summary>
        /// Get the Drive Rod ID associated with the array_id in the AntennaModelNGCR2List
        /// </summary>
        /// <param name="ngcr2List"></param>
        /// <param name="array_id"></param>
        /// <returns></returns>
        public static string GetDriveRodIDForArrayID(List<AntennaModelNGCRdata> ngcr2List, string array_id)
        {
            string driveRodID = string.Empty;
            // Null or empty inputs return an empty string rather than null.
            if (string.IsNullOrEmpty(array_id) || ngcr2List == null || (ngcr2List != null && ngcr2List.Count == 0))
            {
                return driveRodID;
            }

            // The first band whose array id matches wins; later duplicates are never seen. The
            // result can still be null if that band had no drive rod id.
            foreach (AntennaModelNGCRdata model_ngcr in ngcr2List)
            {
                if (!string.IsNullOrEmpty(model_ngcr.port_array_id) && array_id == model_ngcr.port_array_id)
                {
                    //Found deviceID is indeed in the model/ngcr2 -> Verify if the model/ngcr2 has associated Drive Rod ID 
                    driveRodID = model_ngcr.port_drive_rod_id;
                    break;
                }
            } // foreach

            return (driveRodID);
        }

        public static string GetDArrayIDforDriveRodID(List<AntennaModelNGCRdata> ngcr2List, string drive_rod_id)
        {
            string array_id = string.Empty;
            // Reverse lookup of GetDriveRodIDForArrayID; the first matching drive rod id wins.
            if (string.IsNullOrEmpty(drive_rod_id) || ngcr2List == null || (ngcr2List != null && ngcr2List.Count == 0))
            {
                return (array_id);
            }

            foreach (AntennaModelNGCRdata model_ngcr in ngcr2List)
            {
                if (!string.IsNullOrEmpty(model_ngcr.port_drive_rod_id) && drive_rod_id == model_ngcr.port_drive_rod_id)
                {
                    //Found driveRod is indeed in the model/ngcr2
                    array_id = model_ngcr.port_array_id;
                    break;
                }
            } // foreach

            return (array_id);
        }

        /// <summary>
        /// Same lookup, also reporting the band as "RET" plus its number, e.g. band 3 gives "RET3";
        /// bandInfo stays empty when nothing matches.
        /// </summary>
        public static string GetDArrayIDforDriveRodID(List<AntennaModelNGCRdata> ngcr2List, string drive_rod_id, out string bandInfo)
        {
            string array_id = bandInfo = string.Empty;
            if (string.IsNullOrEmpty(drive_rod_id) || ngcr2List == null || (ngcr2List != null && ngcr2List.Count == 0))
            {
                return (array_id);
            }

            foreach (AntennaModelNGCRdata model_ngcr in ngcr2List)
            {
                if (!string.IsNullOrEmpty(model_ngcr.port_drive_rod_id) && drive_rod_id == model_ngcr.port_drive_rod_id)
                {
                    //Found driveRod is indeed in the model/ngcr2
                    array_id = model_ngcr.port_array_id;
                    bandInfo = string.Format("RET{0}", model_ngcr.port_band_no);
                    break;
                }
            } // foreach

            return (array_id);
        }
    } // End of class AntennaModelNGCRdata
} // End of namesapce AnnotateDataServices
