/*
 * Holds a fixed lookup table that pairs older numeric parameter ids with CPS parameter ids. The
 * static constructor builds it once and exposes it through one static list. Entries take one of
 * two shapes. A one-to-one entry sets ParamIdV1_0 and CPSParamId. A multi-dimensional entry sets
 * IsMultiDimensionalParam, a CPSBlockId and a ParamIdV1_0s array whose several old ids all belong
 * to one CPS parameter. Callers must check IsMultiDimensionalParam before choosing which id field
 * to read, since the unused field keeps its default of 0 or null.
 */
using System.Collections.Generic;

namespace GALTANEX.DeviceService.Model
{
    public class CPSParamMappings
    {
        /// <summary>
        /// Param id mappings of cap.paramMobileV10 to cap.paramObject.
        /// </summary>
        public static readonly IList<CPSParamMapping> ParamMappings;

        /// <summary>
        /// The static constructor runs once, before the first access to ParamMappings, so every
        /// reader sees the full list in the order the entries are added here.
        /// </summary>
        static CPSParamMappings()
        {
            ParamMappings = new List<CPSParamMapping>();
            // One-to-one entries come first; their CPSBlockId stays 0 and ParamIdV1_0s stays null.
            // Old id 1 maps to 4020, and ids up to 8 follow consecutively to 4027.
            ParamMappings.Add(new CPSParamMapping() 
            { 
                ParamIdV1_0 = 1,
                CPSParamId = 4020
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 2,
                CPSParamId = 4021
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 3,
                CPSParamId = 4022
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 4,
                CPSParamId = 4023
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 5,
                CPSParamId = 4024
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 6,
                CPSParamId = 4025
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 7,
                CPSParamId = 4026
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 8,
                CPSParamId = 4027
            });
           
            // The run breaks here: old id 9 goes to 4029, not 4028, and old id 10 has no entry
            // anywhere in the table, so a lookup for it finds nothing.
            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 9,
                CPSParamId = 4029
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 11,
                CPSParamId = 4030
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 12,
                CPSParamId = 4031
            });
          
            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 13,
                CPSParamId = 4032
            });

            // Old ids 14 and 15 are skipped, as is 20 further down, so entries cannot be located
            // by position; search on ParamIdV1_0 instead.
            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 16,
                CPSParamId = 4046
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 17,
                CPSParamId = 4047
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 18,
                CPSParamId = 4048
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 19,
                CPSParamId = 4049
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 21,
                CPSParamId = 4050
            });

            // From here the CPS ids no longer rise with the old ids; for example 22 maps to 4042
            // while 23 maps to 4034.
            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 22,
                CPSParamId = 4042
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 23,
                CPSParamId = 4034
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 24,
                CPSParamId = 4037
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 25,
                CPSParamId = 4038
            });

            // Old id 37 has no mapping at all. The ids 26 to 35 and 40 to 79 are covered only by
            // the multi-dimensional entries below.
            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 36,
                CPSParamId = 4039
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 38,
                CPSParamId = 4041
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                ParamIdV1_0 = 39,
                CPSParamId = 4040
            });

            // Multi-dimensional entries leave ParamIdV1_0 at 0; here the five old ids 26 to 30
            // together belong to CPS parameter 4035 in block 806.
            ParamMappings.Add(new CPSParamMapping()
            {
                IsMultiDimensionalParam = true,
                CPSBlockId = 806,
                CPSParamId = 4035,
                ParamIdV1_0s = new int[] { 26, 27, 28, 29, 30 }
            });

            // Same block 806 as the previous entry, so one block id can appear on several entries;
            // ids 31 to 35 belong to parameter 4036.
            ParamMappings.Add(new CPSParamMapping()
            {
                IsMultiDimensionalParam = true,
                CPSBlockId = 806,
                CPSParamId = 4036,
                ParamIdV1_0s = new int[] { 31, 32, 33, 34, 35 }
            });
            
            ParamMappings.Add(new CPSParamMapping()
            {
                IsMultiDimensionalParam = true,
                CPSBlockId = 815,
                CPSParamId = 4183,
                ParamIdV1_0s = new int[] { 40, 41, 42, 43, 44, 45, 46, 47, 48, 49 }
            });

            ParamMappings.Add(new CPSParamMapping()
            {
                IsMultiDimensionalParam = true,
                CPSBlockId = 816,
                CPSParamId = 4194,
                ParamIdV1_0s = new int[] { 50, 51, 52, 53, 54, 55, 56, 57, 58, 59 }
            });

            // The largest group: twenty consecutive old ids, 60 to 79, belong to parameter 4222 in
            // block 818.
            ParamMappings.Add(new CPSParamMapping()
            {
                IsMultiDimensionalParam = true,
                CPSBlockId = 818,
                CPSParamId = 4222,
                ParamIdV1_0s = new int[] { 60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79 }
            });
        }
    }
}
