/*
 * Asset holding the loader prefab and the animator trigger names it uses.
 */
using UnityEngine;

public class BelvanorLoaderDatabase : ScriptableObject
{
    public const string TRIGGER_SHOW = "Show";
    public const string TRIGGER_HIDE = "Hide";
    
    public GameObject prefabLoader;
}
