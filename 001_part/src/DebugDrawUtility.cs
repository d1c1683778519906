/*
 * Draws timed debug spheres and flat wire rectangles as gizmos, requested from anywhere through
 * static calls. The first DrawSphere or DrawRect call creates a GameObject holding the single
 * component. Each call stores a gizmo in a dictionary under the caller's key, so repeated calls
 * with one key replace the old gizmo rather than adding another. OnDrawGizmos draws every stored
 * gizmo and then drops the ones whose lifetime has passed. StopDrawingSphere removes an entry of
 * either shape early.
 */
using System.Collections.Generic;

using UnityEngine;

public class DebugDrawUtility : MonoBehaviour
{
    /// <summary>
    /// Set by CreateDebugDrawUtilityScriptIfNeeded; while it is null, StopDrawingSphere does
    /// nothing.
    /// </summary>
    public static DebugDrawUtility Current = null;

    //-----

    private class DebugDrawGizmo
    {
        public Color color;
        public Vector3 worldPosition;

        /// <summary>
        /// Dictionary key of this gizmo, kept so OnDrawGizmos can remove the entry once it has
        /// expired.
        /// </summary>
        public object key;
        /// <summary>
        /// Seconds to keep drawing, measured in Time.time from spawnTime. With the default of 0 the
        /// gizmo is drawn on the next OnDrawGizmos and then removed, because the elapsed time is
        /// already &gt;= 0.
        /// </summary>
        public float lifeTime;
        public float spawnTime;

        public virtual void Draw()
        {

        }
    }

    private class DebugDrawSphereGizmo : DebugDrawGizmo
    {
        public float radius = 1;

        public override void Draw()
        {
            // Saves and restores Gizmos.color so that later gizmo code draws in its own color.
            Color originalColor = Gizmos.color;
            Gizmos.color = this.color;
            Gizmos.DrawSphere(this.worldPosition, this.radius);
            Gizmos.color = originalColor;
        }
    }
    private class DebugDrawRectGizmo : DebugDrawGizmo
    {
        public Vector3 worldPosition;
        public float width = 1;
        public float height = 1;

        public override void Draw()
        {
            Color originalColor = Gizmos.color;
            Gizmos.color = this.color;
            // A Y size of zero gives a flat rectangle in the XZ plane, with width along X and
            // height along Z.
            Gizmos.DrawWireCube(this.worldPosition, new Vector3(this.width, 0, this.height));
            Gizmos.color = originalColor;
        }
    }

    //-----

    private Dictionary<object, DebugDrawGizmo> _gizmos = new Dictionary<object, DebugDrawGizmo>();

    //-----

    private static void CreateDebugDrawUtilityScriptIfNeeded()
    {
        if (DebugDrawUtility.Current == null)
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "_DebugDrawUtility";
            DebugDrawUtility current = gameObject.AddComponent<DebugDrawUtility>();
            DebugDrawUtility.Current = current;
        }
    }

    /// <summary>
    /// Draws a sphere gizmo for lifeTime seconds; a new gizmo under the same key replaces the old
    /// one.
    /// </summary>
    public static void DrawSphere(Vector3 worldPosition, float radius, Color color, object key, float lifeTime = 0)
    {
        CreateDebugDrawUtilityScriptIfNeeded();
        // The indexer assignment overwrites any gizmo already stored under key, and a null key
        // throws from the Dictionary.
        DebugDrawUtility.Current._gizmos[key] = new DebugDrawSphereGizmo { color = color, worldPosition = worldPosition, radius = radius, key = key, lifeTime = lifeTime, spawnTime = Time.time };
    }
    public static void DrawRect(Vector3 worldPosition, float width, float height, Color color, object key, float lifeTime = 0)
    {
        CreateDebugDrawUtilityScriptIfNeeded();
        DebugDrawUtility.Current._gizmos[key] = new DebugDrawRectGizmo { color = color, worldPosition = worldPosition, width = width, height = height, key = key, lifeTime = lifeTime, spawnTime = Time.time };
    }

    public static void StopDrawingSphere(object key)
    {
        if (DebugDrawUtility.Current != null)
        {
            DebugDrawUtility.Current._gizmos.Remove(key);
        }
    }

    private void OnDrawGizmos()
    {
        List<object> toRemove = null;

        foreach (DebugDrawGizmo gizmo in this._gizmos.Values)
        {
            gizmo.Draw();

            // Expired keys are collected and removed after the loop, because a Dictionary cannot
            // be changed while its Values are being enumerated.
            if (Time.time - gizmo.spawnTime >= gizmo.lifeTime)
            {
                if (toRemove == null)
                {
                    toRemove = new List<object>();
                }
                toRemove.Add(gizmo.key);
            }
        }

        if (toRemove != null)
        {
            foreach (object key in toRemove)
            {
                this._gizmos.Remove(key);
            }
        }
    }
}
