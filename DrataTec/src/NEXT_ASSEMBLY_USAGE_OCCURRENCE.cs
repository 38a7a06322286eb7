/*
 * Declares a record type with public ID and Name strings and two PRODUCT_DEFINITION references,
 * one of them held as the parent.
 */
namespace DrataTec
{
    public class NEXT_ASSEMBLY_USAGE_OCCURRENCE
    {
        public string ID;
        public string Name;
        public PRODUCT_DEFINITION PARENT_PRODUCT_DEFINITION;
        public PRODUCT_DEFINITION PRODUCT_DEFINITION;

        public NEXT_ASSEMBLY_USAGE_OCCURRENCE(object[] StepL , string S)
        {
            
           
        }
    }
}
