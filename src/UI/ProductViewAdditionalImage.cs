/*
 * Product view that also stores the product type and count for reward animation. It loads an extra
 * sprite from Resources by resolution, size and numeric product id. Through an optional popup, it
 * can show a localized tooltip for LeaguePoints, ContestPoints and ClanPoints products.
 */
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class ProductViewAdditionalImage : ProductView {

		const string path =  "Common/Products/Images/";
	    [SerializeField]
	    ImageEx _additionalImage;
	    [SerializeField]
	    ProductSize _additionalSize = ProductSize.small;
	    [SerializeField]
	    RectTransform _rectTransformForAnimate;

	    /// <summary>
	    /// Set only by the two-argument Initialize; when it is not set, tooltips are not shown.
	    /// </summary>
	    UI.Common.PopupWithText _hint;
	    ProductType _productType;
	    ulong _count;
	    Dictionary<ProductType, string> _tooltips = new Dictionary<ProductType, string>
	    {
	    	{ ProductType.LeaguePoints, "unity_dailyquests_helper_league_points" },
	    	{ ProductType.ContestPoints, "unity_dailyquests_helper_event_points" },
	    	{ ProductType.ClanPoints, "unity_dailyquests_helper_club_points" }
	    };

	    public ProductType productType
	    {
	    	get
	    	{
	    		return _productType;
	    	}
	    }

	    public ulong count
	    {
	    	get
	    	{
	    		return _count;
	    	}
	    }

	    /// <summary>
	    /// Converts the int count to ulong and goes through the ProductBasic overload.
	    /// </summary>
	    public void Initialize(ProductType productType, int count)
	    {
	    	Initialize(new ProductBasic{id = productType, count = (ulong)count});
	    }

	    public void Initialize(ProductBasic product, Common.PopupWithText hint)
	    {
	    	_hint = hint;
	    	Initialize(product);
	    }

	    public override void Initialize(ProductBasic product)
	    {
	        base.Initialize(product);
		    _productType = product.id;
		    _count = product.count;
	        // For example, a product whose id value is 5 with size small gives
	        // Common/Products/Images/<build name>/small/5. If no sprite exists there,
	        // Resources.Load returns null and the image gets no sprite.
	        var texturePath = path + Kiss.Utils.Resolution.currentBuildInName + "/" + _additionalSize + "/" + (int)product.id;
	        var sprite = Resources.Load<Sprite>(texturePath);
	        _additionalImage.sprite = sprite;
	    }

	    public RectTransform GetRectTransform ()  
	    {
	       return _rectTransformForAnimate;
	    }

	    public void OnShowTooltip()
	    {
	    	string tooltipName = string.Empty;
	    	// Product types with no tooltip key return before any text is looked up.
	    	if (!_tooltips.TryGetValue(_productType, out tooltipName))
	    	{
	    		return;
	    	}

	    	var text = LocalizationData.instance.GetString(tooltipName, "Product info");
	        var rect = _additionalImage.rectTransform.GetScreenRect();
			if (_hint != null)
			{
				_hint.Show(rect, text);
			}
	    }

	    


	}
}
