/*
 * Smaller holder with only a title, thumbnail and id, set by its constructor.
 */
using UnityEngine;

public class vSData
{
    public string title;
    public string thumbnail;
    public string id;

    public vSData(string newtitle, string newthumbnail, string newId)
    {
        title = newtitle;
        thumbnail = newthumbnail;
        id = newId;
    }
}
