/*
 * Fills a content container with one product view per prize product and later hands each view to
 * the flying-prizes animator. Initialize must run first, because it builds the view list that
 * AddToAnimateRewards walks. That list is built only when the prizes carry a product list.
 */
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;

public class PrizesPanel : MonoBehaviour
{
	[SerializeField]
	Kiss.UI.ProductViewAdditionalImage _productPrefab;
	[SerializeField]
	RectTransform _productContent;

	List<Kiss.UI.ProductViewAdditionalImage> _productViews;

	public virtual void Initialize(PrizesBasic prizes)
	{
		InitializeGoods();
		if (prizes.products != null)
		{
			InitializeProducts(prizes.products);
		}
	}

	public void AddToAnimateRewards()
	{
		// Each view gives the shared animator its product type, its animation anchor rect and its
		// count cast to long.
		foreach (Kiss.UI.ProductViewAdditionalImage view in _productViews)
		{
			SingletonMonoBehaviour<Kiss.UI.Effects.FlyingPrizesAnimator>.instance.Animate(view.productType, 
				view.GetRectTransform(), (long)view.count); 
		}
	}

	void InitializeProducts(List<ProductBasic> prizesProducts)
	{
		_productViews = new List<Kiss.UI.ProductViewAdditionalImage>();
		foreach (ProductBasic product in prizesProducts)
		{
			var productView = Object.Instantiate(_productPrefab, _productContent);
			productView.Initialize(product);
			_productViews.Add(productView);
		}
	}

	void InitializeGoods()
	{
	}

}
