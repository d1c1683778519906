/*
 * Inspector-held list of TextureGroup settings; Start does nothing.
 */
using UnityEngine;

public class TextureManager : MonoBehaviour
{
		public TextureGroup[] textureGroups;

		private void Start ()
		{

		}
}
