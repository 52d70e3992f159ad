using UnityEngine;

// Receiver of the Android side's messages: AndroidModel.InitAndroidCustomAPI puts it on the
// lasting "AndroidCustomAPI" object, whose name the Java code sends to. No message is handled yet.
public class AndroidCustomAPI : MonoBehaviour
{
}
