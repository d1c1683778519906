/*
 * Finds loaded textures, audio clips, materials, MonoBehaviours or GameObjects through
 * Resources.FindObjectsOfTypeAll and writes numbered lists of them to the Unity log. Each texture
 * gets an estimated byte size from its format, dimensions and mip count, and textures are listed
 * largest first with a total. Audio clips are listed longest first. A single instance survives
 * scene loads and draws a small scaled button menu in OnGUI, which starts the texture and audio
 * listings until it is closed. GetLoadedTextures and CalculateTextureSizeBytes are public statics
 * that work without the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IglooMemoryProfiler : MonoBehaviour
{
    private static IglooMemoryProfiler _current = null;
    public bool doNotShowInternallyLoadedObjects = true;

    //-----

    private bool _closed = false;

    //-----

    private void Awake()
    {
        // The first instance becomes the singleton. Any later one removes only its own component
        // with Destroy(this), and its GameObject stays in place.
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        // Cleared only when the destroyed component is the singleton, so destroying a duplicate
        // does not erase the live reference.
        if (_current == this)
        {
            _current = null;
        }
    }

    private void Start()
    {
        // Keeps the profiler's GameObject across scene loads so it can list the assets of later
        // scenes.
        DontDestroyOnLoad(gameObject);
    }

    void OnGUI()
    {
        int fakeScreenWidth = 640;
        int fakeScreenHeight = 480;

        Matrix4x4 svMat;

        svMat = GUI.matrix;

        // Scales GUI coordinates so the layout is authored for a 640x480 screen. On a 1280x960
        // screen the scale is (2, 2, 1), so every button is drawn twice as large.
        Matrix4x4 testMat = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3((1f * Screen.width) / fakeScreenWidth, (1f * Screen.height) / fakeScreenHeight, 1.0f));

        GUI.matrix = testMat;

        // This blank button is always drawn, so one row of the menu remains after Close.
        if (GUILayout.Button(" ")) //just for layout width!
        {
        }

        if (!_closed)
        {
            if (GUILayout.Button("List Loaded Textures"))
            {
                ListLoadedTextures();
            }

            if (GUILayout.Button("List Loaded Sounds"))
            {
                ListLoadedAudio();
            }

            if (GUILayout.Button("Close"))
            {
                _closed = true;
            }
        }

        // Restores the saved matrix so that other OnGUI code is not scaled.
        GUI.matrix = svMat;
    }

    //-----

    private static int GetBitsPerPixel(TextureFormat format)
    {
        // Returns bits per pixel for the formats listed. Every other format returns 0, which makes
        // CalculateTextureSizeBytes report 0 bytes for it.
        switch (format)
        {
            case TextureFormat.Alpha8: //	 Alpha-only texture format, 8 bit integer.
                return 8;
            case TextureFormat.ARGB4444: //	 A 16 bits/pixel texture format. Texture stores color with an alpha channel.
                return 16;
            case TextureFormat.RGBA4444:
                return 16;
            case TextureFormat.RGB24:  // A color texture format, 8 bits per channel.
                return 24;
            case TextureFormat.RGBA32:  //Color with alpha texture format, 8 bits per channel.
                return 32;
            case TextureFormat.ARGB32: //Color with alpha texture format, 8 bits per channel.
                return 32;
            case TextureFormat.RGB565: //	 A 16 bit color texture format.
                return 16;
            case TextureFormat.DXT1: // Compressed color texture format.
                return 4;
            case TextureFormat.DXT5:   // Compressed color with alpha channel texture format.
                return 8;
            case TextureFormat.PVRTC_RGB2: //PowerVR (iOS) 2 bits/pixel compressed color texture format.
                return 2;
            case TextureFormat.PVRTC_RGBA2: //PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
                return 2;
            case TextureFormat.PVRTC_RGB4: //PowerVR (iOS) 4 bits/pixel compressed color texture format.
                return 4;
            case TextureFormat.PVRTC_RGBA4: //PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
                return 4;
            case TextureFormat.ETC_RGB4: //ETC (GLES2.0) 4 bits/pixel compressed RGB texture format.
                return 4;
            case TextureFormat.ATC_RGB4: //ATC (ATITC) 4 bits/pixel compressed RGB texture format.
                return 4;
            case TextureFormat.ATC_RGBA8: //ATC (ATITC) 8 bits/pixel compressed RGB texture format.
                return 8;
            case TextureFormat.BGRA32:	//Format returned by iPhone camera
                return 32;
            case TextureFormat.ATF_RGB_DXT1: //Flash-specific RGB DXT1 compressed color texture format.
                return 0;
            case TextureFormat.ATF_RGBA_JPG: //Flash-specific RGBA JPG-compressed color texture format.
                return 0;
            case TextureFormat.ATF_RGB_JPG: // Flash-specific RGB JPG-compressed color texture format.
                return 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Estimates memory from dimensions and format instead of asking the engine. Only Texture2D and
    /// Cubemap are sized; any other Texture type returns 0.
    /// </summary>
    public static int CalculateTextureSizeBytes(Texture tTexture)
    {
        int tWidth = tTexture.width;
        int tHeight = tTexture.height;

        if (tTexture is Texture2D)
        {
            Texture2D tex2d = tTexture as Texture2D;
            int bitsPerPixel = GetBitsPerPixel(tex2d.format);
            int mipMapCount = tex2d.mipmapCount;
            int mipLevel = 1;
            int tSize = 0;
            // Adds one term per mip level and halves width and height with integer division each
            // time. For a 256x256 RGBA32 texture with 3 mips the sum is 262144 + 65536 + 16384 =
            // 344064 bytes.
            while (mipLevel <= mipMapCount)
            {
                tSize += tWidth * tHeight * bitsPerPixel / 8;
                tWidth = tWidth / 2;
                tHeight = tHeight / 2;
                mipLevel++;
            }
            return tSize;
        }

        else if (tTexture is Cubemap)
        {
            Cubemap cubeMap = tTexture as Cubemap;
            int bitsPerPixel = GetBitsPerPixel(cubeMap.format);
            // Counts six faces of the base level only; cubemap mip levels are not included.
            return tWidth * tHeight * 6 * bitsPerPixel / 8;
        }

        return 0;
    }

    private void ListLoadedMaterials()
    {
        UnityEngine.Object[] materials = Resources.FindObjectsOfTypeAll(typeof(Material));
        string s = String.Empty;
        for (int i = 0; i < materials.Length; i++)
        {
            // Objects with an empty name are skipped, but i still advances, so the list numbers
            // can have gaps.
            if (materials[i].name == String.Empty)
                continue;

            s += i.ToString() + ". " + materials[i].name + "\n";

            // When index 500 is reached, the text so far is logged and restarted; everything after
            // that goes into the final Debug.Log.
            if (i == 500)
            {
                Debug.Log(s);
                s = String.Empty;
            }
        }
        Debug.Log(s);
    }

    private void ListLoadedMonoBehaviors()
    {
        UnityEngine.Object[] monoBehaviors = Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour));
        string s = String.Empty;
        for (int i = 0; i < monoBehaviors.Length; i++)
        {
            if (monoBehaviors[i].name == String.Empty)
                continue;

            // ToString is used here instead of name, so each entry shows the object's type as
            // well.
            s += i.ToString() + ". " + monoBehaviors[i].ToString() + "\n";

            if (i == 500)
            {
                Debug.Log(s);
                s = String.Empty;
            }
        }
        Debug.Log(s);
    }

    public static List<IglooMemoryProfileTextureInfo> GetLoadedTextures(bool saveTextureReferences = false)
    {
        UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));

        var list = new List<IglooMemoryProfileTextureInfo>();
        for (int i = 0; i < textures.Length; i++)
        {
            if (textures[i].name == String.Empty)
                continue;

            // Bytes are integer-divided down to whole kilobytes before the float division, so a
            // texture under 1 KB shows as 0 MB. A 1024x1024 RGBA32 texture with one mip gives
            // 4194304 bytes, then 4096 KB, then 4.0 MB.
            int binarySize = CalculateTextureSizeBytes(textures[i] as Texture) / 1024;
            float mbSize = binarySize / 1024f;
            Texture2D texture2D = textures[i] as Texture2D;
            // texture stays null unless saveTextureReferences is true. textureType shows format
            // and mip count for a Texture2D and the runtime type name for any other texture.
            var info = new IglooMemoryProfileTextureInfo
            {
                textureName = textures[i].name,
                texture = saveTextureReferences ? textures[i] as Texture : null,
                textureType = texture2D != null
                    ? texture2D.format + " mip map: " + texture2D.mipmapCount
                    : textures[i].GetType().Name,
                memSizeMb = mbSize
            };
            list.Add(info);
        }

        // Sorts in descending order of size, so the largest texture comes first.
        list.Sort(
            delegate(IglooMemoryProfileTextureInfo opt1, IglooMemoryProfileTextureInfo opt2)
            {
                return opt2.memSizeMb.CompareTo(opt1.memSizeMb);
            }
        );

        return list;
    }

    private void ListLoadedTextures()
    {
        // passing true last "SaveTextureReferences" makes it impossible to 
        // unload the Textures later i.e. when changing scenes
        List<IglooMemoryProfileTextureInfo> textureInfos = GetLoadedTextures(false);

        PrintLoadedTextures(textureInfos);
    }

    private void PrintLoadedTextures(List<IglooMemoryProfileTextureInfo> textureInfos)
    {
        // Numbering starts at 1 and counts only listed entries, unlike the index-based lists
        // above.
        int i = 1;
        string s = String.Empty;

        float totalMemMB = 0;
        
        foreach (var info in textureInfos)
        {
            s += (i).ToString() + ". " +
                 info.textureName + " (" +
                 info.memSizeMb.ToString("0.00") + "Mb) - " +
                 info.textureType + "\n";

            // Running total of the already truncated per-texture sizes, logged after the list.
            totalMemMB += info.memSizeMb;

            if (i == 500)
            {
                Debug.Log(s);
                s = String.Empty;
            }
            i++;
        }
        Debug.Log(s);
        Debug.Log("Total texture memory: " + totalMemMB.ToString("0.00") + "Mb");
    }

    private void ListLoadedAudio()
    {
        // Clips are listed by length only; no memory size is estimated for audio.
        UnityEngine.Object[] audios = Resources.FindObjectsOfTypeAll(typeof(AudioClip)); 
        

        List<IglooMemoryProfileAudioClipInfo> audioClipsInfo = new List<IglooMemoryProfileAudioClipInfo>();
        int totalAudioMemSize = 0;
        

        for (int i = 0; i < audios.Length; i++)
        {
            if (audios[i].name == String.Empty)
                continue;
    
            IglooMemoryProfileAudioClipInfo info = new IglooMemoryProfileAudioClipInfo();
            info.audioClipName = audios[i].name;
            // Clip length in seconds, used as the sort key with the longest clip first.
            info.length = (float)(audios[i] as AudioClip).length;
            audioClipsInfo.Add(info);
        }

        audioClipsInfo.Sort(
            delegate(IglooMemoryProfileAudioClipInfo opt1, IglooMemoryProfileAudioClipInfo opt2)
            {
                return (opt2.length.CompareTo(opt1.length));
            }
        );

        int j = 1;
        string s = String.Empty;
        foreach (var audioClipInfo in audioClipsInfo)
        {
            s += (j).ToString() + ". " +
                 audioClipInfo.audioClipName + " (" +
                 audioClipInfo.length + ")\n";

            if (j == 500)
            {
                Debug.Log(s);
                s = String.Empty;
            }       
            j++;
        }
        Debug.Log(s);
    }

    private void ListLoadedGameObjects()
    {
        UnityEngine.Object[] gameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        string s = String.Empty;
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i].name == String.Empty)
                continue;


            // Unlike the other listings, everything goes into one Debug.Log with no split at 500.
            s += i.ToString() + ". " + gameObjects[i].name + "\n";
        }
        Debug.Log(s);
    }   
}
