/*
 * Maps superseded part names to their current names and applies that mapping to strings and to
 * files on disk. BuildCompList fills two parallel lists in which the entry at index i of the old
 * list is replaced by the entry at the same index of the new list. Both lists stay null until that
 * call, so it must run before any lookup or rename. ConvertToNewName looks a name up exactly, with
 * case counting, and RenameEntireLibrary uses it to move files. RenameFile does its own lookup
 * that ignores case, and both rename paths keep each file's folder and extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MileLin;


namespace JalvoVo
{
    /// <summary>
    /// Only static state, so one mapping is shared by every caller in the process.
    /// </summary>
    public static class CompatibilityList
    {

        /// <summary>
        /// Old names, kept index for index with NewNames. A name can appear more than once, and
        /// lookups stop at its first position: "M12_ROD_W_1590" is added twice, and both copies map
        /// to the same new name.
        /// </summary>
        static List<String> OldNames=null;
        /// <summary>
        /// New names, one per index of OldNames. Some of these values also appear in OldNames, so a
        /// name returned by one lookup can be mapped again by a second lookup.
        /// </summary>
        static List<String> NewNames = null;

        /// <summary>
        /// Creates both lists afresh on every call and drops the previous ones, so repeated calls
        /// don't pile up duplicate pairs. Each OldNames.Add must be matched by exactly one
        /// NewNames.Add. Adding or removing on one side only shifts every later pair and makes
        /// lookups return the wrong new name.
        /// </summary>
        public static void BuildCompList()
        {
            OldNames = new List<String> ();
            NewNames = new List<String>();

            // Example: ConvertToNewName("CUBO_03300") finds this pair at index 0 and returns
            // "CUBE_200_0009_07500".
            OldNames.Add("CUBO_03300");
            NewNames.Add("CUBE_200_0009_07500");

            OldNames.Add("CUBO_3500 con lamierino");
            NewNames.Add("CUBE_600_0009_07501");

            OldNames.Add("M8_PALLET_31010");
            NewNames.Add("M6_PALLET_0005_03001");

            OldNames.Add("M10_PALLET_3210");
            NewNames.Add("M10_PALLET_0005_03210");

            OldNames.Add("M8_PALLET_3101");
            NewNames.Add("M8_PALLET_0005_03101");

            OldNames.Add("SPALLA_03800");
            NewNames.Add("SHOULDER_600_0011_07551");

            OldNames.Add("SPALLA_3900_con_lamierino");
            NewNames.Add("SHOULDER_1100_0011_07552");

            // Bare numeric names match only as whole strings: "04200" gives "0019_04200", but
            // "X04200" matches nothing.
            OldNames.Add("04200");
            NewNames.Add("0019_04200");

            OldNames.Add("04201");
            NewNames.Add("0019_04201");

            OldNames.Add("04203");
            NewNames.Add("0019_04203");

            OldNames.Add("04300");
            NewNames.Add("0019_04300");

            OldNames.Add("04301");
            NewNames.Add("0019_04301");

            OldNames.Add("04303");
            NewNames.Add("0019_04303");

            // These four-digit entries gain a leading zero as well as the prefix, so "4202"
            // becomes "0019_04202". A lookup of "04202" itself finds no pair here and returns
            // "04202" unchanged.
            OldNames.Add("4202");
            NewNames.Add("0019_04202");

            OldNames.Add("4204");
            NewNames.Add("0019_04204");

            OldNames.Add("4302");
            NewNames.Add("0019_04302");

            OldNames.Add("M6_RING_D11H0_0002");
            NewNames.Add("M6_RING_D11_H0_0001_00002");

            OldNames.Add("M6_RING_D22H8_0010");
            NewNames.Add("M6_RING_D22_H8_0001_00010");

            OldNames.Add("M6_RING_D11H0_0002_Tool");
            NewNames.Add("M6_RING_D11_H0_0001_00002_Tool");

            OldNames.Add("M6_RING_D22H8_0010_Tool");
            NewNames.Add("M6_RING_D22_H8_0001_00010_Tool");

            OldNames.Add("M8_RING_D14H0_0201");
            NewNames.Add("M8_RING_D14_H0_0001_00201");

            OldNames.Add("M8_RING_D14H0_0201_Tool");
            NewNames.Add("M8_RING_D14_H0_0001_00201_Tool");

            OldNames.Add("M8_RING_D25H10_0210");
            NewNames.Add("M8_RING_D25_H10_0001_00210");

            OldNames.Add("M8_RING_D25H10_0210_Tool");
            NewNames.Add("M8_RING_D25_H10_0001_00210_Tool");

            OldNames.Add("M10_RING_D16H0_0301");
            NewNames.Add("M10_RING_D16_H0_0001_00301");

            OldNames.Add("M10_RING_D16H0_0301_Tool");
            NewNames.Add("M10_RING_D16_H0_0001_00301_Tool");

            OldNames.Add("M10_RING_D28H15_0310");
            NewNames.Add("M10_RING_D28_H15_0001_00310");

            OldNames.Add("M10_RING_D28H15_0310_Tool");
            NewNames.Add("M10_RING_D28_H15_0001_00310_Tool");

            OldNames.Add("M12_BODY_H40_2000");
            NewNames.Add("M12_BODY_H40_0003_02000");

            OldNames.Add("M12_BODY_H60_2002");
            NewNames.Add("M12_BODY_H60_0003_02002");

            OldNames.Add("M12_M16_BODY_H60_2001");
            NewNames.Add("M12_M16_BODY_H60_0003_02001");

            OldNames.Add("M12_M16_BODY_H60_2001_Tool");
            NewNames.Add("M12_M16_BODY_H60_0003_02001_Tool");

            OldNames.Add("M12_RING_D20H0_0401");
            NewNames.Add("M12_RING_D20_H0_0001_00401");

            OldNames.Add("M12_RING_D20H0_0401_Tool");
            NewNames.Add("M12_RING_D20_H0_0001_00401_Tool");

            OldNames.Add("M12_RING_D40H10_0410");
            NewNames.Add("M12_RING_D40_H10_0001_00410");

            OldNames.Add("M12_RING_D40H10_0410_Tool");
            NewNames.Add("M12_RING_D40_H10_0001_00410_Tool");

            OldNames.Add("M12_RING_W_0790");
            NewNames.Add("M12_RING_W_0001_00790");

            OldNames.Add("M12_ROD_L30H0_1000");
            NewNames.Add("M12_ROD_L30_H0_0002_01000");

            OldNames.Add("M12_ROD_L40H10_1050");
            NewNames.Add("M12_ROD_L40_H10_0002_01050");

            OldNames.Add("M12_ROD_L50H20_1100");
            NewNames.Add("M12_ROD_L50_H20_0002_01100");

            OldNames.Add("M12_ROD_L70H40_1150");
            NewNames.Add("M12_ROD_L70_H40_0002_01150");

            OldNames.Add("M12_ROD_W_1590");
            NewNames.Add("M12_ROD_W_0002_01590");

            OldNames.Add("M16_BODYV_H70_2600_V");
            NewNames.Add("M16_BODYV_H70_0003_02600");

            OldNames.Add("M16_BODYV_H70_2600_V_Tool");
            NewNames.Add("M16_BODYV_H70_0003_02600_Tool");

            OldNames.Add("M16_BODY_H160_2102");
            NewNames.Add("M16_BODY_H160_0003_02102");

            OldNames.Add("M16_BODY_H160_2102_Tool");
            NewNames.Add("M16_BODY_H160_0003_02102_Tool");

            OldNames.Add("M16_BODY_H40_2100");
            NewNames.Add("M16_BODY_H40_0003_02100");

            OldNames.Add("M16_BODY_H40_2100_Tool");
            NewNames.Add("M16_BODY_H40_0003_02100_Tool");

            OldNames.Add("M16_BODY_H80_2101");
            NewNames.Add("M16_BODY_H80_0003_02101");

            OldNames.Add("M16_BODY_H80_2101_Tool");
            NewNames.Add("M16_BODY_H80_0003_02101_Tool");

            OldNames.Add("M16_RING_D24H0_0501");
            NewNames.Add("M16_RING_D24_H0_0001_00501");

            OldNames.Add("M16_RING_D24H0_0501_Tool");
            NewNames.Add("M16_RING_D24_H0_0001_00501_Tool");

            OldNames.Add("M16_RING_D40H25_0540");
            NewNames.Add("M16_RING_D40_H25_0001_00540");

            OldNames.Add("M16_RING_D40H25_0540_Tool");
            NewNames.Add("M16_RING_D40_H25_0001_00540_Tool");

            OldNames.Add("M16_RING_W_0800");
            NewNames.Add("M16_RING_W_0001_00800");

            // Second copy of an earlier pair. IndexOf and FindIndex stop at the first copy, so
            // this one is never the match.
            OldNames.Add("M12_ROD_W_1590");
            NewNames.Add("M12_ROD_W_0002_01590");

            OldNames.Add("M16_ROD_L30H0_1200");
            NewNames.Add("M16_ROD_L30_H0_0002_01200");

            OldNames.Add("M16_ROD_L55H25_1250");
            NewNames.Add("M16_ROD_L55_H25_0002_01250");

            OldNames.Add("M16_ROD_L80H50_1300");
            NewNames.Add("M16_ROD_L80_H50_0002_01300");

            OldNames.Add("M16_ROD_V_L40_1350");
            NewNames.Add("M16_ROD_V_L40_0002_01350");

            OldNames.Add("M16_ROD_V_L40_1375");
            NewNames.Add("M16_ROD_V_L40_0002_01375");

            OldNames.Add("M16_ROD_W_1600");
            NewNames.Add("M16_ROD_W_0002_01600");

            OldNames.Add("M24_BODYV_H100_2700_V");
            NewNames.Add("M24_BODYV_H100_0003_02700");

            OldNames.Add("M24_BODYV_H100_2700_V_Tool");
            NewNames.Add("M24_BODYV_H100_0003_02700_Tool");

            OldNames.Add("M24_BODY_H160_2201");
            NewNames.Add("M24_BODY_H160_0003_02201");

            OldNames.Add("M24_BODY_H160_2201_Tool");
            NewNames.Add("M24_BODY_H160_0003_02201_Tool");

            OldNames.Add("M24_BODY_H80_2200");
            NewNames.Add("M24_BODY_H80_0003_02200");

            OldNames.Add("M24_BODY_H80_2200_Tool");
            NewNames.Add("M24_BODY_H80_0003_02200_Tool");

            OldNames.Add("M24_RING_D36H0_0601");
            NewNames.Add("M24_RING_D36_H0_0001_00601");

            OldNames.Add("M24_ROD_L55H0_1400");
            NewNames.Add("M24_ROD_L55_H0_0002_01400");

            // Old names that already have the newer layout are listed as well, so both forms reach
            // the same result: "M24_ROD_L55H0_1400" and "M24_ROD_L55_H0_0001_01400" both give
            // "M24_ROD_L55_H0_0002_01400".
            OldNames.Add("M24_ROD_L55_H0_0001_01400");
            NewNames.Add("M24_ROD_L55_H0_0002_01400");

            OldNames.Add("M24_ROD_L55_1475");
            NewNames.Add("M24_ROD_L55_0002_01475");

            OldNames.Add("M24_ROD_L55_1490");
            NewNames.Add("M24_ROD_L55_0002_01490");

            OldNames.Add("M30_BODY_H100_2300");
            NewNames.Add("M30_BODY_H100_0003_02300");

            OldNames.Add("M30_BODY_H100_2300_Tool");
            NewNames.Add("M30_BODY_H100_0003_02300_Tool");

            OldNames.Add("M30_EXTENSION_H150_2400");
            NewNames.Add("M30_EXTENSION_H150_00022_2400");

            // A new name is not always the old one reformatted: this "H150" old name gets an
            // "H300" new name. For that reason each pair is written out rather than computed.
            OldNames.Add("M30_EXTENSION_H150_2401");
            NewNames.Add("M30_EXTENSION_H300_00022_2401");

            OldNames.Add("M30_RING_D48H0_0701");
            NewNames.Add("M30_RING_D48_H0_0001_00701");

            OldNames.Add("M30_ROD_L70H0_1500");
            NewNames.Add("M30_ROD_L70_H0_0002_01500");

            // Names already in the newer layout whose last field has four digits map to the same
            // name with that field padded to five: "M6_RING_D11_H0_0001_0002" becomes
            // "M6_RING_D11_H0_0001_00002".
            OldNames.Add("M6_RING_D11_H0_0001_0002");
            NewNames.Add("M6_RING_D11_H0_0001_00002");

            OldNames.Add("M6_RING_D22_H8_0001_0010");
            NewNames.Add("M6_RING_D22_H8_0001_00010");

            OldNames.Add("M6_RING_D11_H0_0001_0002_Tool");
            NewNames.Add("M6_RING_D11_H0_0001_00002_Tool");

            OldNames.Add("M6_RING_D22_H8_0001_0010_Tool");
            NewNames.Add("M6_RING_D22_H8_0001_00010_Tool");

            OldNames.Add("M8_RING_D14_H0_0001_0201");
            NewNames.Add("M8_RING_D14_H0_0001_00201");

            OldNames.Add("M8_RING_D14_H0_0001_0201_Tool");
            NewNames.Add("M8_RING_D14_H0_0001_00201_Tool");

            OldNames.Add("M8_RING_D25_H10_0001_0210");
            NewNames.Add("M8_RING_D25_H10_0001_00210");

            OldNames.Add("M8_RING_D25_H10_0001_0210_Tool");
            NewNames.Add("M8_RING_D25_H10_0001_00210_Tool");

            OldNames.Add("M10_RING_D16_H0_0001_0301");
            NewNames.Add("M10_RING_D16_H0_0001_00301");

            OldNames.Add("M10_RING_D16_H0_0001_0301_Tool");
            NewNames.Add("M10_RING_D16_H0_0001_00301_Tool");

            OldNames.Add("M10_RING_D28_H15_0001_0310");
            NewNames.Add("M10_RING_D28_H15_0001_00310");

            OldNames.Add("M10_RING_D28_H15_0001_0310_Tool");
            NewNames.Add("M10_RING_D28_H15_0001_00310_Tool");

            OldNames.Add("M12_BODY_H40_0003_2000");
            NewNames.Add("M12_BODY_H40_0003_02000");

            OldNames.Add("M12_BODY_H60_0003_2002");
            NewNames.Add("M12_BODY_H60_0003_02002");

            OldNames.Add("M12_M16_BODY_H60_0003_2001");
            NewNames.Add("M12_M16_BODY_H60_0003_02001");

            OldNames.Add("M12_M16_BODY_H60_0003_2001_Tool");
            NewNames.Add("M12_M16_BODY_H60_0003_02001_Tool");

            OldNames.Add("M12_RING_D20_H0_0001_0401");
            NewNames.Add("M12_RING_D20_H0_0001_00401");

            OldNames.Add("M12_RING_D20_H0_0001_0401_Tool");
            NewNames.Add("M12_RING_D20_H0_0001_00401_Tool");

            OldNames.Add("M12_RING_D40_H10_0001_0410");
            NewNames.Add("M12_RING_D40_H10_0001_00410");

            OldNames.Add("M12_RING_D40_H10_0001_0410_Tool");
            NewNames.Add("M12_RING_D40_H10_0001_00410_Tool");

            OldNames.Add("M12_RING_W_0001_0790");
            NewNames.Add("M12_RING_W_0001_00790");

            OldNames.Add("M12_ROD_L30_H0_0002_1000");
            NewNames.Add("M12_ROD_L30_H0_0002_01000");

            OldNames.Add("M12_ROD_L40_H10_0002_1050");
            NewNames.Add("M12_ROD_L40_H10_0002_01050");

            OldNames.Add("M12_ROD_L50_H20_0002_1100");
            NewNames.Add("M12_ROD_L50_H20_0002_01100");

            OldNames.Add("M12_ROD_L70_H40_0002_1150");
            NewNames.Add("M12_ROD_L70_H40_0002_01150");

            OldNames.Add("M12_ROD_W_0002_1590");
            NewNames.Add("M12_ROD_W_0002_01590");

            // This old name is also the new name given for "M12_BODY_H40_2000" and
            // "M12_BODY_H40_0003_2000". ConvertToNewName does a single lookup, so
            // "M12_BODY_H40_2000" yields "M12_BODY_H40_0003_02000". Only a second call yields
            // "M12_M16_BODY_H40_0003_02000", and a file renamed by RenameEntireLibrary would
            // likewise need a second pass.
            OldNames.Add("M12_BODY_H40_0003_02000");
            NewNames.Add("M12_M16_BODY_H40_0003_02000");

            OldNames.Add("M16_BODYV_H70_0003_2600");
            NewNames.Add("M16_BODYV_H70_0003_02600");

            OldNames.Add("M16_BODYV_H70_0003_2600_Tool");
            NewNames.Add("M16_BODYV_H70_0003_02600_Tool");

            OldNames.Add("M16_BODY_H160_0003_2102");
            NewNames.Add("M16_BODY_H160_0003_02102");

            OldNames.Add("M16_BODY_H160_0003_2102_Tool");
            NewNames.Add("M16_BODY_H160_0003_02102_Tool");

            OldNames.Add("M16_BODY_H40_0003_2100");
            NewNames.Add("M16_BODY_H40_0003_02100");

            OldNames.Add("M16_BODY_H40_0003_2100_Tool");
            NewNames.Add("M16_BODY_H40_0003_02100_Tool");

            OldNames.Add("M16_BODY_H80_0003_2101");
            NewNames.Add("M16_BODY_H80_0003_02101");

            OldNames.Add("M16_BODY_H80_0003_2101_Tool");
            NewNames.Add("M16_BODY_H80_0003_02101_Tool");

            OldNames.Add("M16_RING_D24_H0_0001_0501");
            NewNames.Add("M16_RING_D24_H0_0001_00501");

            OldNames.Add("M16_RING_D24_H0_0001_0501_Tool");
            NewNames.Add("M16_RING_D24_H0_0001_00501_Tool");

            OldNames.Add("M16_RING_D40_H25_0001_0540");
            NewNames.Add("M16_RING_D40_H25_0001_00540");

            OldNames.Add("M16_RING_D40_H25_0001_0540_Tool");
            NewNames.Add("M16_RING_D40_H25_0001_00540_Tool");

            OldNames.Add("M16_RING_W_0001_0800");
            NewNames.Add("M16_RING_W_0001_00800");

            OldNames.Add("M12_ROD_W_0002_1590");
            NewNames.Add("M12_ROD_W_0002_01590");

            OldNames.Add("M16_ROD_L30_H0_0002_1200");
            NewNames.Add("M16_ROD_L30_H0_0002_01200");

            OldNames.Add("M16_ROD_L55_H25_0002_1250");
            NewNames.Add("M16_ROD_L55_H25_0002_01250");

            OldNames.Add("M16_ROD_L80_H50_0002_1300");
            NewNames.Add("M16_ROD_L80_H50_0002_01300");

            OldNames.Add("M16_ROD_V_L40_0002_1350");
            NewNames.Add("M16_ROD_V_L40_0002_01350");

            OldNames.Add("M16_ROD_V_L40_0002_1375");
            NewNames.Add("M16_ROD_V_L40_0002_01375");

            OldNames.Add("M16_ROD_W_0002_1600");
            NewNames.Add("M16_ROD_W_0002_01600");

            OldNames.Add("M24_BODYV_H100_0003_2700");
            NewNames.Add("M24_BODYV_H100_0003_02700");

            OldNames.Add("M24_BODYV_H100_0003_2700_Tool");
            NewNames.Add("M24_BODYV_H100_0003_02700_Tool");

            OldNames.Add("M24_BODY_H160_0003_2201");
            NewNames.Add("M24_BODY_H160_0003_02201");

            OldNames.Add("M24_BODY_H160_0003_2201_Tool");
            NewNames.Add("M24_BODY_H160_0003_02201_Tool");

            OldNames.Add("M24_BODY_H80_0003_2200");
            NewNames.Add("M24_BODY_H80_0003_02200");

            OldNames.Add("M24_BODY_H80_0003_2200_Tool");
            NewNames.Add("M24_BODY_H80_0003_02200_Tool");

            OldNames.Add("M24_RING_D36_H0_0001_0601");
            NewNames.Add("M24_RING_D36_H0_0001_00601");

            // Here the middle field changes from "0001" to "0002" as well as the last field being
            // padded.
            OldNames.Add("M24_ROD_L55_H0_0001_1400");
            NewNames.Add("M24_ROD_L55_H0_0002_01400");

            OldNames.Add("M24_ROD_L55_H0_0001_01400");
            NewNames.Add("M24_ROD_L55_H0_0002_01400");

            OldNames.Add("M24_ROD_L55_0002_1475");
            NewNames.Add("M24_ROD_L55_0002_01475");

            OldNames.Add("M24_ROD_L55_0002_1490");
            NewNames.Add("M24_ROD_L55_0002_01490");

            OldNames.Add("M30_BODY_H100_0003_2300");
            NewNames.Add("M30_BODY_H100_0003_02300");

            OldNames.Add("M30_BODY_H100_0003_2300_Tool");
            NewNames.Add("M30_BODY_H100_0003_02300_Tool");

            OldNames.Add("M30_EXTENSION_H150_0022_2400");
            NewNames.Add("M30_EXTENSION_H150_0022_02400");

            OldNames.Add("M30_EXTENSION_H150_0022_2401");
            NewNames.Add("M30_EXTENSION_H300_0022_02401");

            OldNames.Add("M30_RING_D48_H0_0001_0701");
            NewNames.Add("M30_RING_D48_H0_0001_00701");

            OldNames.Add("M30_ROD_L70_H0_0002_1500");
            NewNames.Add("M30_ROD_L70_H0_0002_01500");

            // Intermediate names whose middle field differs from the current one. For example,
            // "CUBE_200_0008_03300" becomes "CUBE_200_0009_07500", the same target as "CUBO_03300"
            // above.
            OldNames.Add("CUBE_200_0008_03300");
            NewNames.Add("CUBE_200_0009_07500");

            OldNames.Add("CUBE_600_0008_03500");
            NewNames.Add("CUBE_600_0009_07501");

            OldNames.Add("M6_PALLET_0023_03001");
            NewNames.Add("M6_PALLET_0005_03001");

            OldNames.Add("M8_PALLET_0023_03101");
            NewNames.Add("M8_PALLET_0005_03101");

            OldNames.Add("M10_PALLET_0023_03210");
            NewNames.Add("M10_PALLET_0005_03210");

            OldNames.Add("SHOULDER_600_0010_03800");
            NewNames.Add("SHOULDER_600_0011_07551");

            OldNames.Add("SHOULDER_1100_0010_03900");
            NewNames.Add("SHOULDER_1100_0011_07552");

            // The "0007_" forms cover all nine numeric names. That includes "0007_04202",
            // "0007_04204" and "0007_04302", whose unprefixed forms appear above only without the
            // leading zero.
            OldNames.Add("0007_04200");
            NewNames.Add("0019_04200");

            OldNames.Add("0007_04201");
            NewNames.Add("0019_04201");

            OldNames.Add("0007_04202");
            NewNames.Add("0019_04202");

            OldNames.Add("0007_04203");
            NewNames.Add("0019_04203");

            OldNames.Add("0007_04204");
            NewNames.Add("0019_04204");

            OldNames.Add("0007_04300");
            NewNames.Add("0019_04300");

            OldNames.Add("0007_04301");
            NewNames.Add("0019_04301");

            OldNames.Add("0007_04302");
            NewNames.Add("0019_04302");

            OldNames.Add("0007_04303");
            NewNames.Add("0019_04303");

        }

        /// <summary>
        /// Returns the new name paired with OldName, or OldName itself when it isn't listed. The
        /// match is exact and case-sensitive, because List.IndexOf uses default string equality, so
        /// "cubo_03300" comes back unchanged. A null OldName finds no entry and is returned as
        /// null.
        /// </summary>
        public static string ConvertToNewName(string OldName)
        {
            // IndexOf gives the first index holding an equal string, or -1. That index is then
            // used to read NewNames, which depends on both lists having the same length and order.
            int result=OldNames.IndexOf(OldName);
            if (result >= 0)
            {
                // Both branches pass a line to Macro.g_f_f before returning. A hit passes the old
                // name, the new name and the literal suffix; a miss passes the old name with the
                // same suffix.
                Macro.g_f_f(OldName + "    "+NewNames[result]+ "    XXXXXXXXXXXXXXXXXXXX");
                return NewNames[result];
            }
            else
            {
                Macro.g_f_f(OldName + "    XXXXXXXXXXXXXXXXXXXX");
                return OldName;
            }
        }

        /// <summary>
        /// Renames every file under the JalvoVo folder of OpenGLForm.DirDRARIRA, including subfolders,
        /// to its current code while keeping its extension and directory.
        /// </summary>
        private static void RenameEntireLibrary()
        {
            DirectoryInfo D1;
            FileInfo[] Files;
            String F1;
            String F2;
            // The search starts in the JalvoVo subfolder of OpenGLForm.DirDRARIRA. GetFiles throws
            // DirectoryNotFoundException if that folder doesn't exist.
            D1 = new DirectoryInfo(Path.Combine(OpenGLForm.DirDRARIRA, "JalvoVo\\"));
            // GetFiles builds the whole array before the loop starts, so the moves below can't
            // change which files are visited. Files in every nested folder are included.
            Files = D1.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (FileInfo F in Files)
            {
                // Only the name without its last extension is looked up: "M8_PALLET_3101.stl"
                // looks up "M8_PALLET_3101" and gets "M8_PALLET_0005_03101".
                F2=ConvertToNewName(Path.GetFileNameWithoutExtension(F.Name));
                F1 = Path.Combine(F.Directory.FullName, F2);
                // F.Extension includes its leading dot, and ChangeExtension puts it back onto the
                // new name, giving "M8_PALLET_0005_03101.stl" in the original folder.
                F1 = Path.ChangeExtension(F1, F.Extension);
                // If a file with the target name already exists, MoveTo throws IOException. The
                // loop then stops, and the files after this one in the array keep their names.
                F.MoveTo(F1);
            }
        }

        /// <summary>
        /// Renames the single file at path F when its name, without extension, matches an old name
        /// in any casing. Otherwise the file is left alone and nothing is logged. The result takes
        /// the casing stored in NewNames and keeps the original folder and extension:
        /// "m8_pallet_3101.STL" becomes "M8_PALLET_0005_03101.STL".
        /// </summary>
        public static void RenameFile(String F)
        {
            String NM = Path.GetFileNameWithoutExtension(F);

            // FindIndex with OrdinalIgnoreCase returns the first old name equal to NM regardless
            // of case, or -1. Unlike ConvertToNewName, it accepts any casing of the stored names.
            Int32 I = OldNames.FindIndex(N => String.Equals(N, NM, StringComparison.OrdinalIgnoreCase));
            if (I >= 0)
            {
                // Path.GetExtension keeps the dot, so its result is appended directly. File.Move
                // throws IOException if the target already exists, and this method doesn't catch
                // it.
                File.Move(F, Path.Combine(Path.GetDirectoryName(F), NewNames[I] + Path.GetExtension(F)));
            }

            return;
        }

    }
}
