/*
 * A class of five properties, with no SQLite attributes and no methods.
 */
using UnityEngine;

public class RecordScore
{
    public int UserID { get; set; }
    public string Workbook { get; set; }
    public string Sheet { get; set; }
    public int Stars { get; set; }
    public int Level { get; set; }
}
