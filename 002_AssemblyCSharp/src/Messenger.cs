/*
 * String-keyed event bus in three static classes, for callbacks with no, one or two arguments.
 * Each class keeps its own table from event name to a combined delegate, so a listener added
 * through Messenger<int> is never reached through Messenger<string> or Messenger under the same
 * name; each distinct T, or T and U pair, gets its own table as well. Adding and removing lock the
 * table, while Invoke reads it without the lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger {

  #region Internal variables

  /// <summary>
  /// Maps each event name to the combined delegate of its listeners; RemoveListener drops a name
  /// once its last listener is gone.
  /// </summary>
  static Dictionary<string,Delegate> eventTable = new Dictionary<string,Delegate>();

  #endregion

  #region Public methods

  public static void AddListener( string eventType, Callback handler ) {
    lock ( eventTable ) {
      if (!eventTable.ContainsKey(eventType)) {
        eventTable.Add(eventType, null);
      }
      // Delegate + appends, so adding the same handler twice makes it run twice per Invoke.
      eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }
  }

  /// <summary>
  /// Returns the very dictionary the listener methods edit, not a copy.
  /// </summary>
  public static Dictionary<string, Delegate> EventTable {
    get {
      return eventTable;
    }
  }

  public static void RemoveListener( string eventType, Callback handler ) {
    lock ( eventTable ) {
      if ( eventTable.ContainsKey( eventType ) ) {
        // Delegate - removes the last matching occurrence; a handler never added leaves the chain
        // unchanged, and an unknown name is ignored.
        eventTable[eventType] = (Callback)eventTable[eventType] - handler;
        if (eventTable[eventType] == null) {
          eventTable.Remove(eventType);
        }
      }
    }
  }

  public static void Invoke(string eventType) {
    Delegate handler;
    // An event with no listeners does nothing; a handler that throws stops the handlers after it
    // in the chain.
    if (eventTable.TryGetValue(eventType, out handler)) {
      Callback callback = (Callback)handler;
      if (callback != null) {
        callback();
      }
    }
  }

  #endregion
}

public static class Messenger<T> {

  #region Internal variables

  static Dictionary<string, Delegate> eventTable = new Dictionary<string,Delegate>();

  #endregion

  #region Public methods

  public static void AddListener( string eventType, Callback<T> handler ) {
    lock (eventTable) {
      if (!eventTable.ContainsKey(eventType)) {
        eventTable.Add(eventType, null);
      }
      eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }
  }

  public static void RemoveListener( string eventType, Callback<T> handler ) {
    lock ( eventTable ) {
      if ( eventTable.ContainsKey( eventType ) ) {
        eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
        if (eventTable[eventType] == null) {
          eventTable.Remove(eventType);
        }
      }
    }
  }

  public static void Invoke(string eventType, T arg1) {
    Delegate handler;
    if (eventTable.TryGetValue(eventType, out handler)) {
      // Only Callback<T> values reach this table through AddListener, so this cast matches.
      Callback<T> callback = (Callback<T>)handler;
      if (callback != null) {
        callback(arg1);
      }
    }
  }

  #endregion
}

public static class Messenger<T, U> {

  #region Internal variables

  static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

  #endregion

  #region Public methods

  public static void AddListener( string eventType, Callback<T, U> handler ) {
    lock (eventTable) {
      if (!eventTable.ContainsKey(eventType)) {
        eventTable.Add(eventType, null);
      }
      eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
    }
  }

  public static void RemoveListener( string eventType, Callback<T, U> handler ) {
    lock ( eventTable ) {
      if ( eventTable.ContainsKey( eventType ) ) {
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
        if (eventTable[eventType] == null) {
          eventTable.Remove(eventType);
        }
      }
    }
  }

  public static void Invoke(string eventType, T arg1, U arg2) {
    Delegate handler;
    if (eventTable.TryGetValue(eventType, out handler)) {
      Callback<T, U> callback = (Callback<T, U>)handler;
      if (callback != null) {
        callback(arg1, arg2);
      }
    }
  }

  #endregion
}
