/*
 * Keeps one copy of an object alive across scene loads by renaming the first instance with a
 * suffix and persisting it; later copies find that name and destroy themselves.
 */
using UnityEngine;

public class Indestructible : MonoBehaviour
{

    void Start ()
    {
        if (GameObject.Find (GetGameObjectBaseName() + suffix)) {
            Destroy(gameObject);
        
        } else {
            DontDestroyOnLoad (gameObject);
            gameObject.name = GetGameObjectBaseName() + suffix;
        
        }
    }

    // Update is called once per frame
    void Update ()
    {
	
    }

    string GetGameObjectBaseName ()
    {
        // Stripping the suffix keeps an already renamed object from getting it twice.
        return gameObject.name.Replace (suffix, "");
    }

    string suffix = "_INDESTRUCTIBLE_";
}
