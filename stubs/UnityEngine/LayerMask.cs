// Stand-in for UnityEngine's LayerMask: layer names to numbers. No project settings exist, so "Default" is 0
// and any other name gets the next free user layer (8 and up) the first time it is asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> _layers = new Dictionary<string, int> { { "Default", 0 } };
		static int _next = 8;

		public static int NameToLayer(string layerName)
		{
			int layer;
			if (_layers.TryGetValue(layerName, out layer)) return layer;
			if (_next > 31) return -1;
			_layers[layerName] = _next;
			return _next++;
		}
	}
}
