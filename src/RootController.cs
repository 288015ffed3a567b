/*
 * Keeps a stack of scene name and data pairs: GoToScene pushes a pair and loads that scene,
 * GetSceneData returns the data of the top entry, and GoBack pops the top and loads the one
 * beneath it. Two flags carry main-menu parental-menu state between scenes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static, so the stack and flags outlive every scene load of the run.
/// </summary>
public static class RootController {

    private static Stack<string[]> scenes = new Stack<string[]>();
    private static bool mainMenuOnParentalMenu = false;
    private static bool mainMenuOpenParentalMenu = false;

    public static void GoToScene(string name, string data = null){
        scenes.Push(new string[] { name, data });
        BelvanorLoader.LoadScene(name, true);
    }

    public static string GetSceneData(){
        return scenes.Count > 0 ? scenes.Peek()[1] : null;
    }

    public static void GoBack(){
        if (scenes.Count > 0)
            scenes.Pop();
        // With [A, B] GoBack pops B and loads A; with [A] it pops A and loads MainMenu, which is
        // not pushed, so GetSceneData then gives null.
        BelvanorLoader.LoadScene(scenes.Count > 0 ? scenes.Peek()[0] : "MainMenu", true);
    }

    public static void ResetScenesStack(){
        scenes.Clear();
    }

    public static bool GetMainMenuOnParentalMenu(){
        return mainMenuOnParentalMenu;
    }

    public static void SetMainMenuOnParentalMenu(bool value){
        mainMenuOnParentalMenu = value;
    }

    public static bool GetMainMenuOpenParentalMenu(){
        return mainMenuOpenParentalMenu;
    }

    public static void SetMainMenuOpenParentalMenu(bool value){
        mainMenuOpenParentalMenu = value;
    }
}
