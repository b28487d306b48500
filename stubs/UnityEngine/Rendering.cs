// Stand-in for UnityEngine's Renderer, MeshRenderer, Material, Texture and Texture2D. Nothing is drawn: the
// values the code sets are stored and can be read back. Art has no files, so a renderer without a material
// gets a blank one when first asked. Renderer.material gives the renderer its own copy of the shared
// material on first use, as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public int renderQueue;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
			foreach (var p in source._floats) _floats[p.Key] = p.Value;
			foreach (var p in source._textures) _textures[p.Key] = p.Value;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { float f; return _floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetTexture(string name, Texture value) { _textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		Material _shared;
		bool _ownCopy;

		public Material sharedMaterial
		{
			get
			{
				if (_shared == null) _shared = new Material { name = gameObject != null ? gameObject.name : "Material" };
				return _shared;
			}
			set { _shared = value; _ownCopy = false; }
		}

		public Material material
		{
			get
			{
				if (!_ownCopy)
				{
					Material copy = new Material(sharedMaterial);
					copy.name = sharedMaterial.name + " (Instance)";
					_shared = copy;
					_ownCopy = true;
				}
				return _shared;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }
}
