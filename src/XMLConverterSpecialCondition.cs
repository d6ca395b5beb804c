/*
 * Selects the column set and extra per-property handling in Converter.
 */
namespace XMLImporter
{
    public enum XMLConverterSpecialCondition
    {
        None,
        ForChromebooks,
        ForMicrosoftGraphUsers
    }


}
