/*
 * Resolves a coach-type code string to the CoachCategory that picks its seat-map layout. The
 * string is first parsed case-insensitively into CoachType. If that parse fails, or gives a number
 * that names no member, the same string is parsed into CoachCategory and that result is returned
 * directly. A recognised CoachType is tested against the static arrays in a fixed sequence: the
 * five hard-seat groups, then the soft-seat groups, four-berth, the Bed20 to Bed24L2V groups and
 * the six-berth groups. The first array that contains the code decides the category. The arrays
 * are static state shared by every call and are only read here.
 */
using System;
using System.Linq;

namespace Infra.Common.Form.Helpers
{
    /// <summary>
    /// The order in which the arrays are declared decides nothing. Only the test sequence in
    /// GetCoachCategory does, and it differs: hard-seat arrays are tested before ChairSoftCodes.
    /// </summary>
    public static class ToaXeExtensions
    {
        /// <summary>
        /// Nhóm toa ghế ngồi mềm
        /// </summary>
        public static readonly CoachType[] ChairSoftCodes =
        {
            // Ghế ngồi
            CoachType.A48,
            CoachType.A48L,
            CoachType.A52,
            CoachType.A52L,
            CoachType.A62L,
            CoachType.A64,
            CoachType.A64L,
            CoachType.A64LKM,
            CoachType.A64LVIP,
            CoachType.A64LV,
            CoachType.GP,
            CoachType.KC,
            CoachType.NCKC,

            // Toa dã ngoại
            CoachType.OTHER,
            CoachType.KC80,
            CoachType.A64LVc,
            CoachType.A48LV,
        };

        /// <summary>
        /// A56L and A56LV are in no other array, so they resolve to ChairSoftCode56.
        /// </summary>
        public static readonly CoachType[] ChairSoft56Codes =
        {
            CoachType.A56L,
            CoachType.A56LV,
        };

        public static readonly CoachType[] ChairSoftA2TCodes =
        {
            CoachType.A2T,
            CoachType.A2TL,
        };

        public static readonly CoachType[] ChairSoftA2T108Codes =
        {
            CoachType.A2T_108,
            CoachType.A2TL_108,
        };

        public static readonly CoachType[] ChairSoftA2T80LCodes =
        {
            CoachType.A2T80L,
        };

        /// <summary>
        /// Besides A2T84L this holds A84L and the two A2T88 codes, and all four resolve to
        /// ChairSoftA2T84LCode.
        /// </summary>
        public static readonly CoachType[] ChairSoftA2T84LCodes =
        {
            CoachType.A2T84L,
            CoachType.A84L,
            CoachType.A2T88,
            CoachType.A2T88L,
        };

        public static readonly CoachType[] ChairSoftA2THLCodes =
        {
            CoachType.A2THL,
        };

        public static readonly CoachType[] ChairSoftA2TTLCodes =
        {
            CoachType.A2TTL,
        };

        public static readonly CoachType[] ChairSoftA44LCodes =
        {
            CoachType.A44L,
        };

        public static readonly CoachType[] ChairSoftCDCodes =
        {
            CoachType.CD,
            CoachType.CDL,
        };

        /// <summary>
        /// Nhóm toa ghế ngồi cứng
        /// </summary>
        public static readonly CoachType[] ChairHardCodes =
        {
            // Ghế ngồi
            CoachType.B64,
            CoachType.B66,
            CoachType.B80,
            CoachType.B80KM,
            CoachType.B80L,
            CoachType.B80LKM,
            CoachType.BuuVu,

            CoachType.OTHER,
        };

        public static readonly CoachType[] ChairHardBr124Codes =
        {
            // Ghế ngồi
            CoachType.Br124,
        };

        public static readonly CoachType[] ChairHardBr104Codes =
        {
            // Ghế ngồi
            CoachType.Br104,
        };

        /// <summary>
        /// NCKC is also listed in ChairSoftCodes, but this array is tested earlier, so NCKC
        /// resolves to ChairHardNCKCCode.
        /// </summary>
        public static readonly CoachType[] ChairHardNCKCCodes =
        {
            // Ghế ngồi
            CoachType.NCKC,
        };

        public static readonly CoachType[] ChairHardC70Codes =
        {
            // Ghế ngồi
            CoachType.C70,
        };

        /// <summary>
        /// Nhóm toa giường nằm khoang 4
        /// </summary>
        public static readonly CoachType[] Bed4Codes =
        {
            // Giường nằm
            CoachType.An24,
            CoachType.An24L,
            CoachType.AnBL25,
            CoachType.An25L,
            CoachType.AN25LV,
            CoachType.ANBL25V,
            CoachType.An28,
            CoachType.An28L,
            CoachType.An28LV,
            CoachType.AnBL28,
            CoachType.GPL,
            CoachType.ANBL28V,
            CoachType.An28LMV,
            CoachType.An28LM,
            CoachType.An28L2v,
            CoachType.An28LV3,
            CoachType.An24L2V,
            CoachType.AN24LV,
            CoachType.An24LV2,
            CoachType.An24LV2M,
            CoachType.An28LG3v,
        };

        public static readonly CoachType[] Bed20Codes =
        {
            // Giường nằm
            CoachType.An20,
            CoachType.An20L,
            CoachType.An20LV,
        };
        /// <summary>
        /// Besides An22L this also holds the three An26 codes, which therefore give Bed22LCode.
        /// </summary>
        public static readonly CoachType[] Bed22LCodes =
        {
            // Giường nằm
            CoachType.An22L,
            CoachType.An26,
            CoachType.An26L,
            CoachType.An26LV,
        };

        public static readonly CoachType[] Bed22LGCodes =
        {
            CoachType.An22LG,
        };

        /// <summary>
        /// An24L2V is also in Bed4Codes, which is tested earlier, so it resolves to Bed4Code.
        /// </summary>
        public static readonly CoachType[] Bed24L2VCodes =
        {
            // Giường nằm
            CoachType.An24L2V,
        };

        /// <summary>
        /// Nhóm toa giường nằm khoang 6
        /// </summary>
        public static readonly CoachType[] Bed6Codes =
        {
            // Giường nằm
            CoachType.Bn42,
            CoachType.Bn42L,
            CoachType.Bn48,
            CoachType.Bn48L,
            CoachType.BnBL42,
            CoachType.Bn42LM,
        };

        public static readonly CoachType[] Bed6BDCodes =
        {
            //Toa bếp ăn nghỉ dưỡng
            CoachType.BD,
        };

        /// <summary>
        /// Parsing ignores case, so "a64l" matches A64L. A code that is no CoachType may name a
        /// layout category itself (e.g. "NKV"); anything else, null included, throws, and callers
        /// fall back to an empty cell. The order of the checks below decides the result wherever
        /// arrays overlap.
        /// </summary>
        public static CoachCategory GetCoachCategory(this string toaxe)
        {
            // Stays OTHER after a failed parse, and the string test below tells that apart from a
            // literal "OTHER" input.
            CoachType coachType;

            try
            {
                // A null or unrecognised name throws here and the catch swallows it, so only the
                // second parse's exception can reach the caller.
                coachType = (CoachType)Enum.Parse(typeof(CoachType), toaxe, true);
            }
            catch
            {
                coachType = CoachType.OTHER;
            }
            // Enum.Parse also accepts numbers, so a value outside the enum counts as unknown too.
            if (!Enum.IsDefined(typeof(CoachType), coachType)
                || (coachType == CoachType.OTHER && !string.Equals(toaxe, nameof(CoachType.OTHER), StringComparison.OrdinalIgnoreCase)))
            {
                // Matches case-insensitively like the first parse. Example: "mlnd3" fails as a
                // CoachType, lands here and returns CoachCategory.MLND3 without consulting any
                // array.
                var category = (CoachCategory)Enum.Parse(typeof(CoachCategory), toaxe, true);
                // Guards numeric strings. Members count from ChairSoftCode = 0, so "22" gives NKV
                // when 22 is no CoachType value, while a number above 43 (N) throws
                // ArgumentException.
                if (!Enum.IsDefined(typeof(CoachCategory), category))
                {
                    throw new ArgumentException("Unknown coach type: " + toaxe, nameof(toaxe));
                }
                return category;
            }

            // Nhóm toa ghế ngồi cứng
            if (ChairHardCodes.Contains(coachType))
            {
                // OTHER is listed in both ChairHardCodes and ChairSoftCodes and resolves here
                // because this test runs first. Only a literal "OTHER" in any case reaches it.
                return CoachCategory.ChairHardCode;
            }

            if (ChairHardBr104Codes.Contains(coachType))
            {
                return CoachCategory.ChairHardBr104Code;
            }

            if (ChairHardBr124Codes.Contains(coachType))
            {
                return CoachCategory.ChairHardBr124Code;
            }

            if (ChairHardNCKCCodes.Contains(coachType))
            {
                return CoachCategory.ChairHardNCKCCode;
            }

            if (ChairHardC70Codes.Contains(coachType))
            {
                return CoachCategory.ChairHardC70Code;
            }

            if (ChairSoftCodes.Contains(coachType))
            {
                // Reached only by codes absent from all five hard-seat arrays, so the NCKC and
                // OTHER entries listed in ChairSoftCodes never produce this result.
                return CoachCategory.ChairSoftCode;
            }

            if (ChairSoft56Codes.Contains(coachType))
            {
                return CoachCategory.ChairSoftCode56;
            }

            if (ChairSoftA2TCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2TCode;
            }

            if (ChairSoftA2TCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2TCode;
            }

            if (ChairSoftA2T80LCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2T80LCode;
            }

            if (ChairSoftA2T108Codes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2T108Code;
            }

            if (ChairSoftA2T84LCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2T84LCode;
            }

            if (ChairSoftA2THLCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2THLCode;
            }

            if (ChairSoftA2TTLCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA2TTLCode;
            }

            if (ChairSoftA44LCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftA44LCode;
            }

            if (ChairSoftCDCodes.Contains(coachType))
            {
                return CoachCategory.ChairSoftCDCode;
            }

            // Nhóm toa giường nằm khoang bốn
            if (Bed4Codes.Contains(coachType))
            {
                return CoachCategory.Bed4Code;
            }

            // Nhóm toa giường nằm khoang 20
            if (Bed20Codes.Contains(coachType))
            {
                return CoachCategory.Bed20Code;
            }

            if (Bed22LCodes.Contains(coachType))
            {
                return CoachCategory.Bed22LCode;
            }

            if (Bed22LGCodes.Contains(coachType))
            {
                return CoachCategory.Bed22LGCode;
            }

            if (Bed24L2VCodes.Contains(coachType))
            {
                return CoachCategory.Bed24L2VCode;
            }

            // Nhóm toa giường nằm khoang 6
            if (Bed6Codes.Contains(coachType))
            {
                return CoachCategory.Bed6Code;
            }

            if (Bed6BDCodes.Contains(coachType))
            {
                return CoachCategory.Bed6BDCode;
            }

            // Reached only by an enum value that is in no array; unknown strings never get here
            // because they were read as a category above or threw.
            return CoachCategory.ChairSoftCode;
        }

        /// <summary>
        /// Members are numbered by position from 0 (ChairSoftCode = 0, Bed6BDCode = 21, NKV = 22, N
        /// = 43). Numeric strings resolve by these numbers, so inserting a member shifts every
        /// later one. The enum is nested in the static class, so code outside names it as
        /// ToaXeExtensions.CoachCategory.
        /// </summary>
        public enum CoachCategory
        {
            /// <summary>
            /// Being 0, this is also default(CoachCategory).
            /// </summary>
            ChairSoftCode,
            ChairSoftCode56,
            ChairSoftA2TCode,
            ChairSoftA2T108Code,
            ChairSoftA2T80LCode,
            ChairSoftA2T84LCode,
            ChairSoftA2THLCode,
            ChairSoftA2TTLCode,
            ChairSoftA44LCode,
            ChairSoftCDCode,

            ChairHardCode,
            ChairHardBr104Code,
            ChairHardBr124Code,
            ChairHardC70Code,
            ChairHardNCKCCode,
            Bed4Code,
            Bed20Code,
            Bed22LCode,
            Bed22LGCode,
            Bed24L2VCode,
            Bed6Code,
            Bed6BDCode,

            // Seat-map layouts named by the code itself
            NKV,
            WL,
            NKS,
            NDL,
            NPV,
            AC2,
            AC4,
            MLNX,
            MLN6,
            MLNK,
            MLND,
            MLND3,
            MLND4,
            DLVIP,
            DLVIP2,
            CLKHÔNGĐIỀUHÒA,
            CLKHÔNGĐIỀUHÒA2,
            CLĐIỀUHÒA2,
            CLĐIỀUHÒA,
            CLĐIỀUHÒA3,
            VPHN,
            N
        }
    }
}
