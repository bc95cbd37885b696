/*
 * A SQLite4Unity3d row of three string columns keyed by nbsi; ToString shows only nbsi.
 */
using UnityEngine;
using SQLite4Unity3d;

public class Metronomo
{
    [PrimaryKey, AutoIncrement]
    public string nbsi { get; set; }
    public string buffer { get; set; }
    public string idDetail { get; set; }

    public override string ToString()
    {
        return string.Format("[nbsi={0}]", nbsi);
    }
}
