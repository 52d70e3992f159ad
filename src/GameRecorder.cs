/*
 * Records a play session to an XML file in persistent data storage, one ball element per physics
 * step. StartRecording builds the document with BallData and TouchData sections. FixedUpdate then
 * appends the ball state read from BallBehaviour on each step, plus a touch element when a swipe
 * ends. StopRecording saves the file named after the current level and frees the document.
 */
using UnityEngine;
using System;
using System.Xml;
using Teltavex;

public class GameRecorder : MonoBehaviour {

    public Canvas currentCanvas;
    /// <summary>
    /// Set through StartRecording; FixedUpdate writes into the document that method builds, so the
    /// document must exist whenever this is true.
    /// </summary>
    public bool isRecording = false;
    private int recordFrameCount = 0;
    /// <summary>
    /// The frame and position where the current swipe began; tempFlickBegan keeps a touch end with
    /// no recorded begin from being written.
    /// </summary>
    private int tempTouchStartFrame = 0;
    private Vector3 tempTouchStart = Vector3.zero;
    private bool tempFlickBegan = false;
    private XmlDocument xmlDocument = null;
    private XmlNode rootNodeBallData = null;
    private XmlNode rootNodeTouchData = null;
    private string fileName;
    private string filePath;

    void OnEnable () {
        Init();
    }

    void OnDisable () {
        // Stops recording without saving; a later StopRecording then writes nothing.
        isRecording = false;
    }

    void Init () {
        isRecording = false;
        filePath = Application.persistentDataPath + "/";
        // The file is named after the level being played. Dots are removed: "Level.03" gives
        // "GameRecording_Level03.xml".
        fileName = "GameRecording_" + Game.currentLevelName;
        fileName = fileName.Replace(".", "");
        fileName = fileName + ".xml";
    }

    void FixedUpdate () {
        if (!isRecording)
            return;

        Vector3 pos, vel, angVel;
        Quaternion rot;
        bool touchPeriod;
        Vector3 touchPos;

        Utils.TouchState touchState;
        BallBehaviour.GetInstance().GetRecordData(out pos, out rot, out vel, out angVel, out touchPeriod, out touchPos, out touchState);

        //RECORD TOUCH
        if (touchPeriod) {
            // Other touch states, such as moves, are not recorded.
            switch (touchState) {
                case Utils.TouchState.touchBegin:
                    tempFlickBegan = true;
                    tempTouchStartFrame = recordFrameCount;
                    tempTouchStart = touchPos;
                    break;

                case Utils.TouchState.touchEnd:
                    if (tempFlickBegan) {
                        tempFlickBegan = false;
                         
                        Vector3 relTouchStart = ConvertTouchPosToScreenRelative(tempTouchStart);
                        Vector3 relTouchPos = ConvertTouchPosToScreenRelative(touchPos);
                        // Duration counts the physics steps between begin and end: a swipe begun
                        // at frame 10 and ended at frame 25 with a 0.02 s step lasts 0.3 s.
                        float duration = Time.fixedDeltaTime * (recordFrameCount - tempTouchStartFrame);
                        XmlNode xmlNodeTouchData = xmlDocument.CreateElement("t");
                        // f stores the begin frame, which the player uses to time the swipe hint.
                        CreateAttribute(xmlDocument, xmlNodeTouchData, "f", tempTouchStartFrame.ToString());
                        CreateAttribute(xmlDocument, xmlNodeTouchData, "posS", Utils.Vector3ToString(relTouchStart, 5));
                        CreateAttribute(xmlDocument, xmlNodeTouchData, "posE", Utils.Vector3ToString(relTouchPos, 5));
                        CreateAttribute(xmlDocument, xmlNodeTouchData, "dur", Utils.RoundFloat(duration, 5).ToString("F5", System.Globalization.CultureInfo.InvariantCulture));
                        rootNodeTouchData.AppendChild(xmlNodeTouchData);
                    }
                    break;
                default:
                    break;
            }
        }

        //RECORD BALL
        XmlNode xmlNodeBallData = xmlDocument.CreateElement("b");
        // All values are written with 5 decimals.
        CreateAttribute(xmlDocument, xmlNodeBallData, "pos", Utils.Vector3ToString(pos, 5));
        CreateAttribute(xmlDocument, xmlNodeBallData, "rot", Utils.QuaternionToString(rot, 5));
        CreateAttribute(xmlDocument, xmlNodeBallData, "vel", Utils.Vector3ToString(vel, 5));
        CreateAttribute(xmlDocument, xmlNodeBallData, "avel", Utils.Vector3ToString(angVel, 5));
        rootNodeBallData.AppendChild(xmlNodeBallData);

        // Counts steps from StartRecording, so f values index into the BallData list.
        recordFrameCount++;
    }

    /// <summary>
    /// Divides x and y by the screen size so the file does not depend on resolution: x = 540 on a
    /// screen 1080 pixels wide becomes 0.5; z is kept.
    /// </summary>
    Vector3 ConvertTouchPosToScreenRelative (Vector3 touchPos) {
        touchPos.x = touchPos.x / Screen.width;
        touchPos.y = touchPos.y / Screen.height;
        return touchPos;
    }

    public void StartRecording () {
        // Init runs again so the file name follows the level that is current at this moment.
        Init();
        isRecording = true;
        recordFrameCount = 0;
        tempFlickBegan = false;
        if (xmlDocument != null)
            xmlDocument = null;

        xmlDocument = new XmlDocument();
        XmlNode xmlNodeRoot = xmlDocument.CreateElement("GameRecord");
        xmlDocument.AppendChild(xmlNodeRoot);
        rootNodeBallData = xmlDocument.CreateElement("BallData");
        xmlNodeRoot.AppendChild(rootNodeBallData);
        rootNodeTouchData = xmlDocument.CreateElement("TouchData");
        xmlNodeRoot.AppendChild(rootNodeTouchData);
    }

    public void StopRecording () {
        if (isRecording) {
            isRecording = false;
            xmlDocument.PreserveWhitespace = true;

            float saveStart = Time.realtimeSinceStartup;
            // Replaces any earlier recording of the same level.
            xmlDocument.Save(filePath + fileName);
            Debug.Log("GameRecorder -> StopRecording - saving xml took: " + (Time.realtimeSinceStartup - saveStart).ToString("f9") + " path:" + filePath + fileName);
            xmlDocument.RemoveAll();
            xmlDocument = null;
        }
    }

    void CreateAttribute (XmlDocument xmlDoc, XmlNode parentXmlNode, string attributeName, string attributeValue) {
        XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(attributeName);
        xmlAttribute.Value = attributeValue;
        parentXmlNode.Attributes.Append(xmlAttribute);
    }
}
