/*
 * Plain holder for one video's details, set in constructor parameter order: title, duration,
 * thumbnail, id, description, then views, likes, dislikes, favorites and comments.
 */
using UnityEngine;

public class vData
{
    public string title;
    public string duration;
    public string thumbnail;
    public string id;
    public string desc;
    /// <summary>
    /// Counts are stored as strings, not numbers.
    /// </summary>
    public string views;
    public string likes;
    public string dislikes;
    public string favorites;
    public string comments;

    public vData(string newtitle, string newduration, string newthumbnail, string newId, string newDesc, string newViews, string newLikes, string newDislikes, string newFavorites, string newComments)
    {
        title = newtitle;
        duration = newduration;
        thumbnail = newthumbnail;
        id = newId;
        desc = newDesc;
        views = newViews;
        likes = newLikes;
        dislikes = newDislikes;
        favorites = newFavorites;
        comments = newComments;
    }
}
