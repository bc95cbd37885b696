/*
 * Holds the signed-in user's name, email, language version and password hash as SQLite4Unity3d
 * columns.
 */
using UnityEngine;
using SQLite4Unity3d;

public class CurrentUser
{
    [PrimaryKey, AutoIncrement]
    public string name { get; set; }
    public string version { get; set; }
    public string email { get; set; }
    public string pass { get; set; }

    public override string ToString()
    {
        return string.Format("[name={0}]", name);
    }
}
