/*
 * Fills the TextMesh from m_format, swapping each space-separated token that starts with '$' for
 * its localised line. A static list of live instances lets setupAll refresh all of them at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizeTextMesh : MonoBehaviour
{
    public string m_format = string.Empty;
    private static List<LocalizeTextMesh> ms_instances = new List<LocalizeTextMesh>();

    public static void setupAll()
    {
        foreach(LocalizeTextMesh i in ms_instances)
        {
            i.setup();
        }
    }

    void Awake()
{
        ms_instances.Add(this);
    }

    void OnDestroy()
    {
        ms_instances.Remove(this);
    }


    void Start()
    {
        setup();
    }

    void setup()
    {
        string[] keys = m_format.Split(' ');
        for(int i = 0; i < keys.Length; i++)
        {
            // "$score 10" becomes the line for key score followed by " 10"; empty tokens from
            // doubled spaces are kept, so the spacing survives the join.
            if(keys[i].Length > 0 && keys[i][0] == '$')
            {
                keys[i] = Localisation.getInstance().getLine(keys[i].Substring(1));
            }
        }
        
        GetComponent<TextMesh>().text = string.Join(" ", keys);
    }
}
