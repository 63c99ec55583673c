/*
 * Modes for applying spreadsheet data to localization terms: skip, replace, merge or add only new
 * ones.
 */
namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }
}
