// Stands in for Unity's asset bundles: no bundle format is read, so a bundle loads as null and an asset as null.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			var request = new AssetBundleCreateRequest();
			request.Complete();
			return request;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			var request = new AssetBundleRequest();
			request.Complete();
			return request;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
