/*
 * A Unity test screen for the GetUserInfo wrappers. OnGUI draws a column of buttons; each one
 * calls one getter and prepends the result to a text label drawn below the buttons. The last
 * button empties the label. The only state is m_labelMessage, which PostLogMessage grows and
 * ClearMessage resets.
 */
using UnityEngine;

public class TestGetUserInfoLib : MonoBehaviour 
{
    /// <summary>
    /// Holds the accumulated results, newest first, separated by newlines; it starts as null until
    /// the first message or clear.
    /// </summary>
    private string m_labelMessage;
    
	void Start () 
    {
	
	}
	
	void OnGUI() 
    {
        // All nine buttons expand in both directions, so they share the 450 by 500 pixel area,
        // roughly 55 pixels of height each before spacing.
        GUILayout.BeginArea(new Rect(0, 0, 450, 500));
        {
            // GUILayout.Button returns true only on the OnGUI pass that handles the click, so each
            // press calls the native getter once even though OnGUI runs several times per frame.
            if (GUILayout.Button("GetMacaddress", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string mac = GetUserInfo.GetMacaddress();
                PostLogMessage(mac);
            }
            if (GUILayout.Button("GetUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string UDID = GetUserInfo.GetUDID();
                PostLogMessage(UDID);
            }
            if (GUILayout.Button("GetOpenUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string openUDID = GetUserInfo.GetOpenUDID();
                PostLogMessage(openUDID);
            }
            if (GUILayout.Button("GetSecureUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string secureUDID = GetUserInfo.GetSecureUDID();
                PostLogMessage(secureUDID);
            }
            if (GUILayout.Button("GetCurrentVersionString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string versionString = GetUserInfo.GetCurrentVersionString();
                PostLogMessage(versionString);
            }
            if (GUILayout.Button("GetCurrentBuildString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string buildString = GetUserInfo.GetCurrentBuildString();
                PostLogMessage(buildString);
            }
            if (GUILayout.Button("GetIOSVersionString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string iosString = GetUserInfo.GetIOSVersionString();
                PostLogMessage(iosString);
            }
            if (GUILayout.Button("GetCurrentPlatformName", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                string platform = GetUserInfo.GetCurrentPlatformName();
                PostLogMessage(platform);
            }

            if (GUILayout.Button("ClearMessage", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)) == true) 
            {
                ClearMessage();
            }
        }
        GUILayout.EndArea();

        // The label starts at y = 500, directly under the button area, and is 1000 pixels tall so
        // a long history can run past the bottom of the screen.
        GUI.Label(new Rect(10, 500, 450, 1000), m_labelMessage);
	}
    
    void Update () 
    {
	
	}

    void ClearMessage()
    {
        // After clearing, the next PostLogMessage produces just that message plus a trailing
        // newline.
        m_labelMessage = string.Empty;
    }

    void PostLogMessage(string msg)
    {
        // Prepending keeps the newest result on top. Starting from null, posting "A" gives "A\n",
        // then posting "B" gives "B\nA\n". A null msg is treated as empty by string concatenation
        // and adds a blank line.
        m_labelMessage = msg + "\n" + m_labelMessage;
    }
}
