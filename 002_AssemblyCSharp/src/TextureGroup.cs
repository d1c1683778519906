using UnityEngine;

/// <summary>
/// Editor-set import settings shared by a named group of materials.
/// </summary>
[System.Serializable]
public class TextureGroup
{

		public string groupName = string.Empty;
		public TextureCompressionQuality compressionQuality;
		public bool billinear = true;
		public bool alpha = true;
		public SupportedSpriteResolutions supportedSpriteResolutions;
		public string DeveloperNote; //a ecplaination of why this group exists, and when it should or shouldn't be loaded
		public bool isGroupFonts;
		public Material[] materials;
	
}
