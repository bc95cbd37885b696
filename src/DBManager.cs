/*
 * Keeps the app's local SQLite data: a notebook download log, a signed-in user, a single active
 * player and its player list, the chosen language, per-sheet star scores, and purchase rows with
 * an expiry time. The constructor makes sure a database file exists under the persistent data path
 * and opens the one connection every method uses. CreateDatabase must run before the query
 * methods, since it creates all seven tables and then seeds the default players and language
 * through createFirstUser. Most score and player queries take the active user, level, lesson and
 * language from GameState.Instance, so those values must be set before calling them.
 */
using SQLite4Unity3d;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DBManager : MonoBehaviour
{

    /// <summary>
    /// The single connection opened by the constructor and shared by every query below.
    /// </summary>
    SQLiteConnection _connection;

    public DBManager()
    {
        string tempDB = GetDatabaseName();


        string tempPath = string.Format("{0}/{1}", Application.persistentDataPath, tempDB);
        // Copying happens only on first run; once the file exists in persistent storage, it is
        // opened as it stands and never copied again.
        if (!System.IO.File.Exists(tempPath))
        {
            UnityEngine.Debug.Log("Database not in Persistent path");
            // The jar:file URL with "!/assets/" reads the database shipped inside the Android
            // package, which cannot be opened as a normal file path.
            WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + tempDB);

            // Spins until the load finishes, so the constructor returns only after the file has
            // been written.
            while (!loadDB.isDone) { }
            System.IO.File.WriteAllBytes(tempPath, loadDB.bytes);

            UnityEngine.Debug.Log("Database written");


        }

        // The Create flag makes SQLite create an empty file if none was written.
        _connection = new SQLiteConnection(tempPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);

        UnityEngine.Debug.Log("Final PATH: " + tempPath);
    }

    private static String GetDatabaseName()
    {
        return "tempDatabase.db";
    }

    /// <summary>
    /// Coroutine that runs CREATE TABLE IF NOT EXISTS for each table, so running it again keeps
    /// existing tables and their rows. The tables are created before createFirstUser runs, because
    /// that method reads Users and Languaje.
    /// </summary>
    public IEnumerator CreateDatabase()
    {
        string queryCreateCuadernoDescargado = "CREATE TABLE IF NOT EXISTS " +
        "CuadernoDescargado (" +
        "cuaderno TEXT, " +
        "version INTEGER);";

        string queryCreateCurrentUser = "CREATE TABLE IF NOT EXISTS " +
       "CurrentUser (" +
        "name TEXT, " +
        "version TEXT, " +
        "email TEXT ," +
         "pass TEXT);";

        string queryCreateActiveUser = "CREATE TABLE IF NOT EXISTS " +
          "ActiveUser (" +
           "name TEXT, " +
           "identifier INTEGRER, " +
           "cara INTEGRER);";

        string queryCreateUsers = "CREATE TABLE IF NOT EXISTS " +
          "Users (" +
           "name TEXT, " +
           "identifier INTEGRER, " +
           "cara INTEGRER);";


        string queryCreateLanguaje = "CREATE TABLE IF NOT EXISTS " +
        "Languaje (name TEXT);";

        string queryCreateMarcadores = "CREATE TABLE IF NOT EXISTS " +
            "Marcadores (" +
            "usuario INTEGER" +
            ", cuaderno TEXT" +
            ", ficha TEXT," +
            " puntuacion INTEGER" +
            ", level INTEGER" +
            ", unit INTEGER" +
            ", idioma TEXT);";

        string queryCreateMetronomo = "CREATE TABLE IF NOT EXISTS " +
        "Metronomo (" +
        "nbsi TEXT, " +
        "buffer TEXT, " +
        "idDetail TEXT);";


        String Log = "";

        _connection.Execute(queryCreateCuadernoDescargado);

        Log = Log + "\nTable created: queryCreateCuadernoDescargado.";

        _connection.Execute(queryCreateCurrentUser);

        Log = Log + "\nTable created: queryCreateCurrentUser.";

        _connection.Execute(queryCreateActiveUser);

        Log = Log + "\nTable created: Usuario queryCreateActiveUser.";

        _connection.Execute(queryCreateUsers);

        Log = Log + "\nTable created: queryCreateUsers.";


        _connection.Execute(queryCreateLanguaje);

        Log = Log + "\nTable created: queryCreateLanguaje.";

        _connection.Execute(queryCreateMarcadores);

        Log = Log + "\nTable created: queryCreateMarcadores.";

        _connection.Execute(queryCreateMetronomo);

        Log = Log + "\nTable created: queryCreateMetronomo.";


        yield return new WaitForSeconds(0.5f);

        createFirstUser();

        Debug.Log(" >>>>>>>>>> Mensaje de base de datos: " + Log);


        yield return 0;

    }
    /// <summary>
    /// Stores a purchase in the Metronomo table, with the isbn in nbsi and fecha in buffer. The
    /// delete before the insert keeps at most one row per isbn, so buying again replaces the old
    /// expiry.
    /// </summary>
    public void saveLibroComprado(string isbn, string fecha, string idDetail)
    {
        string queryDelete = "DELETE FROM Metronomo WHERE nbsi= ?;";
        _connection.Execute(queryDelete, isbn);
        string queryInsert = "INSERT INTO Metronomo (nbsi,buffer, idDetail) VALUES (?,?,?);";
        _connection.Execute(queryInsert, isbn, fecha, idDetail);

    }

    public List<Metronomo> getProducts()
    {
        string querySelect = "SELECT * FROM Metronomo;";
        var consulta = _connection.Query<Metronomo>(querySelect);
        return consulta;
    }

    /// <summary>
    /// Returns true only while the stored buffer, read as Unix seconds, is later than the current
    /// UTC time. For example, a buffer 3600 above the current count returns true, and one equal to
    /// it returns false. A buffer that is not an integer makes Int32.Parse throw. If no row has
    /// this isbn, the result is false.
    /// </summary>
    public Boolean isPurchased(string isbn)
    {
        string querySelect = "SELECT * FROM Metronomo WHERE nbsi= ?;";
        var consulta = _connection.Query<Metronomo>(querySelect, isbn);
        foreach (Metronomo m in consulta)
        {
            if (m.nbsi.Equals(isbn))
            {
                // Seconds since 1970-01-01 UTC, cast to int so it can be compared with the parsed
                // buffer.
                int unixTimestamp = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
                if (Int32.Parse(m.buffer) > unixTimestamp)
                {
                    return true;

                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    public void deleteAllProducts()
    {
        string queryDelete = "DELETE FROM Metronomo;";
        _connection.Execute(queryDelete);
    }


    public void deleteProduct(string isbn)
    {
        string queryDelete = "DELETE FROM Metronomo WHERE nbsi= ?;";
        _connection.Execute(queryDelete, isbn);
    }


    /// <summary>
    /// Returns the last row the query yields, or null when the table is empty.
    /// </summary>
    public CurrentUser getCurrentUser()
    {
        string querySelect = "SELECT * FROM CurrentUser;";
        var consulta = _connection.Query<CurrentUser>(querySelect);
        CurrentUser user = null;
        foreach (CurrentUser c in consulta)
        {
            user = c;
        }
        return user;
    }
    /// <summary>
    /// Adds a row without clearing the table, so callers that want a single signed-in user call
    /// quitUser first.
    /// </summary>
    public void saveUser(CurrentUser user)
    {

        string queryInsert = "INSERT INTO CurrentUser (name,version,email,pass) VALUES (?,?,?,?);";
        _connection.Execute(queryInsert, user.name, user.version, user.email, user.pass);
    }

    public void quitUser()
    {
        string queryDelete = "DELETE FROM CurrentUser;";
        _connection.Execute(queryDelete);
    }
    /// <summary>
    /// Seeds defaults once. If Users is empty, it inserts Player 1 to Player 6 with identifiers 0
    /// to 5 and cara 1, and makes Player 1 (identifier 0) the active user. If Languaje is empty, it
    /// stores "undefined".
    /// </summary>
    public void createFirstUser()
    {
        string select = "SELECT * FROM Users;";
        string queryInsert = "";
        string name = "";
        // Users rows are read through the ActiveUser type because both tables have the same three
        // columns.
        if (_connection.Query<ActiveUser>(select).Count <= 0)
        {
            for (int i = 0; i < 6; i++)
            {
                name = "Player " + (i + 1);
                queryInsert = "INSERT INTO Users (name,identifier,cara) VALUES ('" + name + "'," + i + ",1);";
                _connection.Execute(queryInsert);
            }

            string queryInsertActiveUser = "INSERT INTO ActiveUser (name,identifier,cara) VALUES ('Player 1',0,1);";
            _connection.Execute(queryInsertActiveUser);
        }

        if (_connection.Query<ActiveUser>("SELECT * FROM Languaje").Count == 0)
        {
            string queryInsertLanguaje = "INSERT INTO Languaje (name) VALUES";
       
            queryInsertLanguaje += " ('undefined');";
            _connection.Execute(queryInsertLanguaje);
        }



    }

    /// <summary>
    /// Returns the name from the last Languaje row, or "undefined" when the table is empty.
    /// </summary>
    public string getLanguaje()
    {

        string queryLang = "SELECT * FROM Languaje;";
        string lang = "undefined";
        var consulta = _connection.Query<LanguajeDatabase>(queryLang);

        foreach (LanguajeDatabase l in consulta)
        {
            lang = l.name;
            Debug.Log("langauje_" + lang);
        }


        return lang;
    }


    /// <summary>
    /// Replaces the single language row with GameState's current language.
    /// </summary>
    public void updateLanguaje()
    {
        string querydelete = "DELETE FROM Languaje;";
        _connection.Execute(querydelete);
        string queryInsert = "INSERT INTO Languaje (name) VALUES (?);";
        _connection.Execute(queryInsert, GameState.Instance.ActiveUserLanguaje);
    }

    /// <summary>
    /// Clears ActiveUser before inserting, so the table holds exactly one row after this call.
    /// </summary>
    public void saveActiveUser(String name, int id, int cara)
    {
        string querydelete = "DELETE FROM ActiveUser;";
        _connection.Execute(querydelete);
        string queryInsert = "INSERT INTO ActiveUser (name,identifier,cara) VALUES (?," + id + "," + cara + ");";
        _connection.Execute(queryInsert, name);

    }

    /// <summary>
    /// Copies the last ActiveUser row and also writes its identifier into GameState.ActiveUserID,
    /// which the score queries below filter on. It expects the table to hold a row, as
    /// createFirstUser inserts on first run.
    /// </summary>
    public ActiveUser GetActiveUserFromBD()
    {
        //Select query
        String queryUsuario = "SELECT * FROM ActiveUser;";

        //Query the database and calling all records
        var consulta = _connection.Query<ActiveUser>(queryUsuario);

        //declare user variable
        ActiveUser user = null;

        //Add a new data to store records.
        foreach (ActiveUser u in consulta)
        {
            user = new ActiveUser();
            user.name = u.name;
            user.identifier = u.identifier;
            user.cara = u.cara;
        }

        GameState.Instance.ActiveUserID = user.identifier;
        return user;

    }


    /// <summary>
    /// Returns null rather than an empty list when Users has no rows.
    /// </summary>
    public IEnumerable<ActiveUser> GetUsersFromBD()
    {


        String queryUsers = "SELECT * FROM Users;";
        var listUsers = _connection.Query<ActiveUser>(queryUsers);
        if (listUsers.Count > 0)
        {

            return listUsers;
        }
        else
        {
            return null;
        }


    }

    /// <summary>
    /// Replaces the player with this identifier by deleting and then inserting, which also creates
    /// the player if none existed.
    /// </summary>
    public void updateUser(String name, int id, int cara)
    {
        string querydelete = "DELETE FROM Users WHERE identifier= " + id + ";";
        _connection.Execute(querydelete);

        string queryInsert = "INSERT INTO Users (name,identifier, cara) VALUES (?," + id + "," + cara + ");";
        _connection.Execute(queryInsert, name);
    }

    public void deleteUser(int id)
    {
        string querydelete = "DELETE FROM Users WHERE identifier= " + id + ";";
        _connection.Execute(querydelete);
    }

    /// <summary>
    /// Records the downloaded version of a notebook, replacing any earlier row for it. The version
    /// is written as a quoted literal. SQLite's INTEGER column affinity stores a value such as '3'
    /// as the integer 3, so the &gt;= comparison in shouldUpdateCuaderno works on numbers.
    /// </summary>
    public void cuadernoDescargado(string cuaderno, int version)
    {
        string cquery = "SELECT * FROM CuadernoDescargado WHERE cuaderno=?;";
        if (_connection.Query<CuadernoDescargado>(cquery, cuaderno).Count > 0)
        {
            string querydelete = "DELETE FROM CuadernoDescargado WHERE cuaderno=?;";
            _connection.Execute(querydelete, cuaderno);
        }



        string queryInsert = "INSERT INTO CuadernoDescargado (cuaderno,version) VALUES (?,'" + version + "');";
        _connection.Execute(queryInsert, cuaderno);
    }
    /// <summary>
    /// Returns false when the notebook has no row. Otherwise the last row decides: a stored version
    /// lower than the given one returns true. For example, stored 2 and given 3 gives true, and
    /// stored 3 and given 3 gives false.
    /// </summary>
    public bool shouldUpdateCuaderno(string cuaderno, int version)
    {

        string select = "SELECT * FROM CuadernoDescargado where cuaderno = ?;";

        if (_connection.Query<CuadernoDescargado>(select, cuaderno).Count > 0)
        {
            List<CuadernoDescargado> cuad = _connection.Query<CuadernoDescargado>(select, cuaderno);
            bool shouldUpdate = true;
            foreach (CuadernoDescargado c in cuad)
            {
                if (c.version >= version)
                {

                    shouldUpdate = false;

                }
                else
                {

                    shouldUpdate = true;
                }
            }

            return shouldUpdate;

        }
        else
        {

            return false;
        }


    }



    /// <summary>
    /// Checks for the notebook's folder on disk, not for a CuadernoDescargado row, so the two can
    /// disagree.
    /// </summary>
    public bool isDownloadedCuaderno(string cuaderno)
    {
        if (System.IO.Directory.Exists(Application.persistentDataPath + "/" + cuaderno))
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Returns the last matching Users row copied into a new ActiveUser, or null when no player has
    /// this identifier.
    /// </summary>
    public ActiveUser getUsuarioInfoById(int id)
    {

        String queryUsuario = "SELECT * FROM Users WHERE identifier=" + id + ";";


        //Query the database and calling all records
        var consulta = _connection.Query<ActiveUser>(queryUsuario);
        //declare user variable
        ActiveUser user = null;

        //Add a new data to store records.
        foreach (ActiveUser u in consulta)
        {
            user = new ActiveUser();
            user.name = u.name;
            user.identifier = u.identifier;
            user.cara = u.cara;
        }

        return user;
    }



    /// <summary>
    /// Builds a record for the active user, using GameState's age as the level and its lesson as
    /// the unit. Stars stay 0 when no score matches; otherwise they take the puntuacion of the last
    /// matching row.
    /// </summary>
    public RecordScore getScore(string cuaderno, string ficha)
    {


        string resultSelect = "SELECT * FROM Marcadores where usuario = "
            + GameState.Instance.ActiveUserID.ToString() + " and cuaderno = ?"
             + " and ficha = ? and level = " + GameState.Instance.ActiveUserAge + " and unit = "
             + GameState.Instance.ActiveUserLesson + " and idioma = ?;";



        var consulta = _connection.Query<Marcadores>(resultSelect, cuaderno, ficha, GameState.Instance.ActiveUserLanguaje);
        RecordScore rec = new RecordScore();
        rec.UserID = GameState.Instance.ActiveUserID;
        rec.Workbook = cuaderno;
        rec.Sheet = ficha;
        rec.Stars = 0;
        rec.Level = GameState.Instance.ActiveUserAge;
        foreach (Marcadores m in consulta)
        {
            rec.Stars = m.puntuacion;
        }

        return rec;
    }

    /// <summary>
    /// Removes every score the active user has in the current level, lesson and language, across
    /// all notebooks and sheets.
    /// </summary>
    public void deleteREcordsUser()
    {
        string resultSelect = "DELETE FROM Marcadores where usuario = "
            + GameState.Instance.ActiveUserID.ToString()
            + " and level = " + GameState.Instance.ActiveUserAge
            + " and unit = " + GameState.Instance.ActiveUserLesson
            + " and idioma = ?;";

        _connection.Query<Marcadores>(resultSelect, GameState.Instance.ActiveUserLanguaje);


    }
    /// <summary>
    /// Keeps only the best score. An existing row is updated only when the new stars are higher,
    /// and a missing row is inserted. Returns true when something was written. For example, stored
    /// 2 with new 3 updates and returns true, and stored 2 with new 1 returns false. Level comes
    /// from rec, while user, unit and language come from GameState.
    /// </summary>
    public bool SaveRecordScore(RecordScore rec)
    {
        bool res = false;
        string resultSelect = "SELECT * FROM Marcadores where usuario = "
            + GameState.Instance.ActiveUserID.ToString() + " and cuaderno = ?"
             + " and ficha = ? and level = " + rec.Level + " and unit = "
             + GameState.Instance.ActiveUserLesson + " and idioma = ?;";


        if (_connection.Query<Marcadores>(resultSelect, rec.Workbook, rec.Sheet, GameState.Instance.ActiveUserLanguaje).Count > 0)
        {
            var consulta = _connection.Query<Marcadores>(resultSelect, rec.Workbook, rec.Sheet, GameState.Instance.ActiveUserLanguaje);
            int stars = 0;
            foreach (Marcadores m in consulta)
            {
                stars = m.puntuacion;

            }

            if (stars < rec.Stars)
            {
                string queryInsert = "UPDATE Marcadores set puntuacion =" + rec.Stars +
                " where usuario = " + GameState.Instance.ActiveUserID.ToString() + " and cuaderno =?"
                + " and ficha=? and level =" + rec.Level +
                 " and unit = " + GameState.Instance.ActiveUserLesson
                 + " and idioma=?;";

                _connection.Execute(queryInsert, rec.Workbook, rec.Sheet, GameState.Instance.ActiveUserLanguaje);
                res = true;
            }



        }
        else
        {
            Debug.Log("No tiene, hay que insertar SaveRecordScore");
            string queryInsert = "INSERT INTO Marcadores " +
            "(usuario, cuaderno, ficha, puntuacion, level, unit, idioma) " +
            "VALUES (" + GameState.Instance.ActiveUserID.ToString() + ","
            + "?, ?," + rec.Stars + ","
            + rec.Level + "," + GameState.Instance.ActiveUserLesson + ", ?);";
            _connection.Execute(queryInsert, rec.Workbook, rec.Sheet, GameState.Instance.ActiveUserLanguaje);
            res = true;
        }

        return res;
    }

}
