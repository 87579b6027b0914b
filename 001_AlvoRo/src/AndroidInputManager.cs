/*
 * Routes the Escape key to the most recently registered handler. Handlers form a stack: addEvent
 * puts new ones at the front and skips duplicates, and each press runs only the front one. Since
 * the class is static, something else must call Update every frame. Setting blockedManager stops
 * every handler from running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidInputManager {
    public static bool blockedManager;
    public static List<EventHandler> handlers = null;

    public delegate void EventHandler();

    public static void Update () {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            executeLastHandler ();
        }
    }

    public static void addEvent (EventHandler han) {
        if(handlers == null) {
            handlers = new List<EventHandler>();
        }
        if(!handlers.Contains(han)) {
            handlers.Insert (0, han);
        }
    }

    public static void removeEvent (EventHandler han) {
        if(handlers != null) {
            if(handlers.Contains(han)) {
                handlers.Remove (han);
            }
        }
    }

    public static void executeLastHandler () {
        if (blockedManager)
            return;
        if(handlers == null) {
            return;
        }
        if (handlers.Count == 0)
            return;
        if(handlers.Count > 0) {
            int index = 0;
            // Index 0 is the newest handler from addEvent; it stays registered, so every later
            // press calls it again until removeEvent.
            EventHandler first = handlers [index];
            first ();
        }
    }

    public static void Clear () {
        if(handlers != null)
            handlers.Clear ();
    }
}
