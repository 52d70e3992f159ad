/*
 * Plays back a recording written by GameRecorder, or a tutorial recording stored as a text asset
 * in Resources, by feeding the saved ball state to BallBehaviour one physics step at a time.
 * RefreshRecord parses the XML into parallel lists for ball frames and touches. Play restarts the
 * level and starts playback. FixedUpdate applies each frame and shows recorded swipes through
 * TutorialInterface a little ahead of when they were made, and playback ends after the last ball
 * frame, optionally handing movement back to the ball.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Teltavex;

public class GameRecorderPlayer : MonoBehaviour {

    private string filePath = null;
    private string assetPath = null;
    public bool loadFromResources = false;
    public bool resumeAfterPlay = true;
    /// <summary>
    /// Parallel lists, indexed by frame for ball data and by touch for touch data.
    /// </summary>
    private List<Vector3> recordPosition = new List<Vector3>();
    private List<Quaternion> recordRotation = new List<Quaternion>();
    private List<Vector3> recordVelocity = new List<Vector3>();
    private List<Vector3> recordAngularVelocity = new List<Vector3>();
    private List<int> recordTouchFrames = new List<int>();
    private List<Vector3> recordTouchStarts = new List<Vector3>();
    private List<Vector3> recordTouchEnds = new List<Vector3>();
    private List<float> recordTouchDurations = new List<float>();
    public bool isAvailable = false;
    public bool isPlaying = false;
    private int recordFrame = 0;
    private int currentStepTouches = 0;
    private bool haveTouches = false;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable () {
        Init();
    }

    void OnDisable () {
        isPlaying = false;
        isAvailable = false;
        // The lists are dropped on disable; Init in OnEnable clears isAvailable, so Play does
        // nothing until RefreshRecord rebuilds them.
        recordPosition = null;
        recordRotation = null;
        recordVelocity = null;
        recordAngularVelocity = null;

        recordTouchFrames = null;
        recordTouchStarts = null;
        recordTouchEnds = null;
        recordTouchDurations = null;
    }


    void Init () {
        isPlaying = false;
        isAvailable = false;
        filePath = "GameRecording_" + Game.currentLevelName;
        filePath = filePath.Replace(".", "");
        filePath = filePath + ".xml";
        filePath = Application.persistentDataPath + "/" + filePath;
        // Example: level 3 gives "Recordings/GameRecording_Tutorial03"; the file path follows the
        // recorder's naming.
        assetPath = "Recordings/GameRecording_Tutorial" + Game.currentLevelNumber.ToString("00");
    }
    
    void FixedUpdate () {
        if (isPlaying) {
            // Requires at least one ball entry; RefreshRecord leaves a record without one
            // unavailable.
            BallBehaviour.GetInstance().SetManualData(recordPosition[recordFrame], recordRotation[recordFrame], recordVelocity[recordFrame], recordAngularVelocity[recordFrame]);

            recordFrame++;
            //5 frames AHEAD: to allow TutorialInterface Hand animation to REACH (by time) the location (resulted by the real touch ... near the end)
            if (haveTouches && recordFrame + 4 >= recordTouchFrames[currentStepTouches]) {
                Vector3 touchPosStart = recordTouchStarts[currentStepTouches];
                Vector3 touchPosEnd = recordTouchEnds[currentStepTouches];
                float duration = recordTouchDurations[currentStepTouches];
                TutorialInterface.ShowSwipe(touchPosStart, touchPosEnd, duration, true);
                currentStepTouches++;
                // Touches are used in file order, which is the order they were recorded.
                if (currentStepTouches == recordTouchFrames.Count)
                    haveTouches = false;
            }

            // Ends after the last ball frame; touches not yet shown are no longer shown.
            if (recordFrame == recordPosition.Count) {
                isPlaying = false;
                if (resumeAfterPlay)
                    BallBehaviour.GetInstance().ResumeMovement();
            }
        }
    }

    /// <summary>
    /// Without refreshRecord, the lists from the last RefreshRecord are replayed.
    /// </summary>
    public void Play (bool restartLevel = true, bool refreshRecord = true) {
        if (refreshRecord)
            RefreshRecord();
        if (isAvailable) {
            if (restartLevel) {
                // A respawn with restart and no delay resets the level within this call, before
                // the first frame is applied.
                Game.Respawn( true, 0.0f );
            }

            isPlaying = true;
            recordFrame = 0;
            currentStepTouches = 0;
            haveTouches = recordTouchFrames.Count > 0;
        }
    }

    public void Stop () {
        isPlaying = false;
        // Stop always resumes ball movement, whatever resumeAfterPlay says.
        BallBehaviour.GetInstance().ResumeMovement();
    }

    public void RefreshRecord () {
        Init();
        isAvailable = false;
        recordPosition = new List<Vector3>();
        recordRotation = new List<Quaternion>();
        recordVelocity = new List<Vector3>();
        recordAngularVelocity = new List<Vector3>();

        recordTouchFrames = new List<int>();
        recordTouchStarts = new List<Vector3>();
        recordTouchEnds = new List<Vector3>();
        recordTouchDurations = new List<float>();

        bool loaded = false;
        XmlDocument xmlDocument = new XmlDocument();
        // With no resolver, XmlDocument fetches no external DTDs or entities while parsing.
        xmlDocument.XmlResolver = null;
        try {
            // A missing tutorial asset leaves loaded false without an exception; a missing file
            // throws, and the handlers below log it.
            if (loadFromResources) {
                TextAsset gameRecordingTextAsset = Resources.Load(assetPath) as TextAsset;
                if (gameRecordingTextAsset != null) {
                    xmlDocument.LoadXml(gameRecordingTextAsset.text);
                    loaded = true;
                }
            } else {
                xmlDocument.Load(filePath);
                loaded = true;
            }
        } catch (IOException ex) {
            Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (IOException) : " + ex.Message);
        } catch (IsolatedStorageException ex) {
            Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (IsolatedStorageException) : " + ex.Message);
        } catch {
            Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (Exception UNKNOWN)");
        }

        if (loaded) {
            // Only the BallData and TouchData sections are read; other elements are skipped.
            foreach (XmlNode xmlRootNode in xmlDocument.DocumentElement) {
                if (xmlRootNode.Name == "BallData") {
                    foreach (XmlNode xmlBallDataNode in xmlRootNode) {
                        recordPosition.Add(Utils.StringToVector3(xmlBallDataNode.Attributes["pos"].Value));
                        recordRotation.Add(Utils.StringToQuaternion(xmlBallDataNode.Attributes["rot"].Value));
                        recordVelocity.Add(Utils.StringToVector3(xmlBallDataNode.Attributes["vel"].Value));
                        recordAngularVelocity.Add(Utils.StringToVector3(xmlBallDataNode.Attributes["avel"].Value));
                    }
                } else if (xmlRootNode.Name == "TouchData") {
                    foreach (XmlNode xmlTouchDataNode in xmlRootNode) {
                        recordTouchFrames.Add(Int32.Parse(xmlTouchDataNode.Attributes["f"].Value));
                        recordTouchStarts.Add(Utils.StringToVector3(xmlTouchDataNode.Attributes["posS"].Value));
                        recordTouchEnds.Add(Utils.StringToVector3(xmlTouchDataNode.Attributes["posE"].Value));
                        // Parsed in the invariant culture, as "dur" is written, so a recording
                        // reads the same under any language.
                        recordTouchDurations.Add(Single.Parse(xmlTouchDataNode.Attributes["dur"].Value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            Debug.Log("GameRecorderPlayer -> RefreshRecord - record found : frames = " + recordPosition.Count + ", touches = " + recordTouchFrames.Count);
            xmlDocument.RemoveAll();
            xmlDocument = null;
            // The record is usable only with at least one ball frame; touches alone do not count.
            isAvailable = recordPosition.Count > 0;
        }
    }
}
