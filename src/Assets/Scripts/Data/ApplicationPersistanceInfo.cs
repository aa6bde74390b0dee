// The app's settings and history (sound, haptics, store review, tutorials seen, versions seen), saved encrypted.
using UnityEngine;
using System.Collections.Generic;
using System;

public class ApplicationPersistanceInfo
{
    static ApplicationPersistanceInfo instance;

    [SerializeField]
    bool soundEnable = true;
    [SerializeField]
    bool feedbackEnable = true;
    [SerializeField]
    bool storeReviewDone;
    [SerializeField]
    List<int> tutorialHistory = new List<int>();
    [SerializeField]
    List<string> updateInfoHistory = new List<string>();

    //-----------------------------------------------
    // Event
    //-----------------------------------------------

    public event Action OnStoreReviewDoneChange;

    //-----------------------------------------------
    // Constructor
    //-----------------------------------------------

    ApplicationPersistanceInfo()
    {
    }

    /// <summary>
    /// Loaded once. A missing or unreadable key gives a new instance with its defaults: sound and
    /// haptics on, no review, no history.
    /// </summary>
    public static ApplicationPersistanceInfo Instance
    {
        get
        {
            if (instance != null) return instance;

            try
            {
                instance = PlayerPrefsSerializer.GetEncryptData<ApplicationPersistanceInfo>(SaveKey);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (instance == null)
                {
                    instance = new ApplicationPersistanceInfo();
                }
            }
            return instance;
        }
    }

    public void Save(bool withApply = false)
    {
        // Writes the static instance, not this. PlayerPrefs reaches disk only when withApply is
        // true.
        PlayerPrefsSerializer.SetEncryptData(SaveKey, instance);
        if (withApply) PlayerPrefsSerializer.Save();
    }

    //-----------------------------------------------
    // Property
    //-----------------------------------------------

    static readonly string SaveKey = "ApplicationPersistanceInfo.Singleton";

    public bool SoundEnable
    {
        get { return soundEnable; }
        set { soundEnable = value; }
    }

    /// <summary> haptic feedback on/off </summary>
    public bool FeedbackEnable
    {
        get { return feedbackEnable; }
        set { feedbackEnable = value; }
    }

    public bool StoreReviewDone
    {
        get { return storeReviewDone; }
        set
        {
            // Setting the same value raises no event.
            if (storeReviewDone == value) return;

            storeReviewDone = value;
            if (OnStoreReviewDoneChange != null) OnStoreReviewDoneChange();
        }
    }

    /// <summary> the app versions that have been started </summary>
    public List<string> UpdateInfoHistory
    {
        get { return updateInfoHistory; }
    }

    //-----------------------------------------------
    // Method
    //-----------------------------------------------

    public bool HasTutorialHistory(TutorialType type)
    {
        // Tutorials are stored by their int value, so renumbering TutorialType changes what
        // existing saves mean.
        return tutorialHistory.Contains((int)type);
    }

    public void AddTutorialHistory(TutorialType type)
    {
        // A type is never added twice.
        if (HasTutorialHistory(type)) return;

        tutorialHistory.Add((int)type);
    }

    public bool HasUpdateHistory(string version)
    {
        return updateInfoHistory.Contains(version);
    }

    public void AddUpdateHistory(string version)
    {
        // A version is never added twice, so migrating a history with repeats keeps one copy of
        // each.
        if (HasUpdateHistory(version)) return;

        updateInfoHistory.Add(version);
    }
}
