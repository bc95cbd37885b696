using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Deals with many of the behind-the-scenes stuff that the
/// player never sees.
/// </summary>
public class GameState
{

    // This is a singleton. The 'instance' holds the one
    // reference which will exist at any one time.
    private static GameState instance;

    // DateTime object to store a date
    private System.DateTime date;

    //Declare a variable that save the user name
    private string activeUserName;

    //Declare a variable that save the BPM metronome
    private int currentBPM;

    //Declare a variable that save the current page of the current workbook
    private int currentPageBookSelected;

    //Declare a variable for the age 
    private int activeUserAge;

    //Declare a variable for the unit of a user;
    private int activeUserLesson;

    /// <summary>
    /// Holds a language code. IdentificadoresAppScript tests it by substring for "EN", "VAL" and
    /// "ES".
    /// </summary>
    private string activeUserLanguaje = "EN";

    private int activeUserID;

    private int activeUserUnit;

    private bool hasInternet;

    /// <summary>
    /// Get all card added
    /// </summary>
    private List<Card> listCards = new List<Card>();

    private string currentNotebookCode;

    private IDictionary gameData;

    private string currentNotebookFolder;


    /// <summary>
    /// Save current sheet code
    /// </summary>
    private string currentSheetCode;

    /// <summary>
    /// variables to know states in the game
    /// </summary>
    private bool gamePaused, gameOver;

    private Card currentCard;

    /// <summary>
    /// Variables to control showing stars
    /// </summary>
    private bool saveStars;
    private bool showStars;
    private bool fromPopUp;

    /// <summary>
    /// Ctor. Note that there should only ever be ONE
    /// of these, ever.
    /// </summary>
    public GameState()
    {
        // A second constructor call logs an error and leaves the first instance in place; the new
        // object is simply not registered.
        if (instance != null)
        {
            Debug.LogError("Cannot have two instances of singleton. "
                 + "Self destruction in 3...");
            return;
        }

        instance = this;
        Debug.Log("Init GAMESTATE*********");
    }

    /// <summary>
    /// See 'instance' above. This allows the instance to be
    /// accessed by other scripts.
    /// 
    /// refer var c = GameState.Instance (link to this)
    /// </summary>
    public static GameState Instance
    {
        // Created lazily on first access, with no locking, so the first use should come from one
        // thread.
        get
        {
            if (instance == null)
            {
                new GameState();
            }

            return instance;
        }
    }

    public System.DateTime Date
    {
        get { return date; }
        set { date = value; }
    }

    /// <summary>
    /// Get or set the user name
    /// </summary>
    /// <value>The name of the active user.</value>
    public string ActiveUserName
    {
        get { return activeUserName; }
        set { activeUserName = value; }
    }

    public int CurrentBPM
    {
        get { return currentBPM; }
        set { currentBPM = value; }
    }

    public int CurrentPageBookSelected
    {
        get { return currentPageBookSelected; }
        set { currentPageBookSelected = value; }
    }
    /// <summary>
    /// Get or set the user age
    /// </summary>
    /// <value>The user age.</value>
    public int ActiveUserAge
    {
        get { return activeUserAge; }
        set { activeUserAge = value; }
    }

    /// <summary>
    /// Get or set the current lesson of a workbook
    /// </summary>
    /// <value>The active user lesson.</value>
    public int ActiveUserLesson
    {
        get { return activeUserLesson; }
        set { activeUserLesson = value; }
    }

    /// <summary>
    /// Get or set the current language
    /// </summary>
    /// <value>The active user languaje.</value>
    public string ActiveUserLanguaje
    {
        get { return activeUserLanguaje; }
        set { activeUserLanguaje = value; }
    }

   public int ActiveUserID{
        get { return activeUserID; }
        set { activeUserID = value; }
    }


    public int ActiveUserUnit
    {
        get { return activeUserUnit; }
        set { activeUserUnit = value; }
    }

    public bool HasInternet
    {
        get { return hasInternet; }
        set { hasInternet = value; }
    }

    public string CurrentNotebookCode
    {
        get { return currentNotebookCode; }
        set { currentNotebookCode = value; }
    }

    public IDictionary GameData
    {
        get { return gameData; }
        set { gameData = value; }
    }

    public string CurrentNotebookFolder
    {
        get { return currentNotebookFolder; }
        set { currentNotebookFolder = value; }
    }


    /// <summary>
    /// Get or set the current sheet code
    /// </summary>
    /// <value>The current sheet code.</value>
    public string CurrentSheetCode
    {
        get { return currentSheetCode; }
        set { currentSheetCode = value; }
    }

    /// <summary>
    ///  Get or set the list of cards
    /// </summary>
    /// <value>The list of cards.</value>
    public List<Card> ListCards
    {
        get { return listCards; }
        set { listCards = value; }
    }


    /// <summary>
    /// States game
    /// </summary>
    public void setGamePaused(bool isPaused)
    {
        gamePaused = isPaused;
    }

    /// <returns>The game paused.</returns>
    public bool getGamePaused()
    {
        return gamePaused;
    }

    /// <param name="isOver">If set to <c>true</c> is over.</param>
    public void setGameOver(bool isOver)
    {
        gameOver = isOver;
    }

    /// <returns><c>true</c>, if game over was gotten, <c>false</c> otherwise.</returns>
    public bool getGameOver()
    {
        return gameOver;
    }

    public Card CurrenCard
    {
        get { return currentCard; }
        set { currentCard = value; }
    }

    public bool SaveStars
    {
        get { return saveStars; }
        set { saveStars = value; }
    }
    public bool ShowStars
    {
        get { return showStars; }
        set { showStars = value; }
    }

    public bool FromPopUp
    {
        get { return fromPopUp; }
        set { fromPopUp = value; }
    }

}
