/*
 * Parses a face bound, then sets type 1 to mark it outer.
 */
namespace DrataTec
{
    class FACE_OUTER_BOUND:FACE_BOUND
    {
        public FACE_OUTER_BOUND(StepAssembly2 SA, object[] StepL, string S)
            : base(SA, StepL, S)
        {
            type = 1;
        }
    }
}
