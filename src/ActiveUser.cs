/*
 * Plain data class whose properties SQLite4Unity3d maps to table columns; ToString prints only
 * name.
 */
using UnityEngine;
using SQLite4Unity3d;

public class ActiveUser
{
    [PrimaryKey, AutoIncrement]
    public string name { get; set; }
    public int identifier { get; set; }
    public int cara { get; set; }

    public override string ToString()
    {
        return string.Format("[name={0}]", name);
    }
}
