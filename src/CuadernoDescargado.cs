/*
 * Data class holding cuaderno, languaje, version and edad, mapped to columns by SQLite4Unity3d;
 * ToString prints only cuaderno.
 */
using UnityEngine;
using SQLite4Unity3d;

public class CuadernoDescargado
{
    [PrimaryKey, AutoIncrement]
    public string cuaderno { get; set; }
    public string languaje { get; set; }
    public int version { get; set; }
    public int edad { get; set; }

    public override string ToString()
    {
        return string.Format("[name={0}]", cuaderno);
    }
}
