/*
 * A SQLite4Unity3d row whose single column, name, is its primary key.
 */
using UnityEngine;
using SQLite4Unity3d;

public class LanguajeDatabase
{
    [PrimaryKey, AutoIncrement]
    public string name { get; set; }

    public override string ToString()
    {
        return string.Format("[name={0}]", name);
    }
}
