/*
 * Holds sale slides and the image URL template they share. JsonProperty lets Newtonsoft.Json fill
 * the private setters, and GetSaleSlideImageUrl fills the template for one slide type.
 */
using Kiss.Utils;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kiss.Config
{
    [Serializable]
    public class SaleSlidesConfig
    {
        public SaleSlidesConfig(string template, List<SaleSlide> sales)
        {
            this.template = template;
            this.sales = sales;
        }

        [JsonProperty]
        public string template { get; private set; }
        [JsonProperty]
        public List<SaleSlide> sales { get; private set; }

        /// <summary>
        /// Replaces {type} and {resolution}, using the lower-case resolution name. For example,
        /// type "vip" at "hdpi" turns "sales/{type}_{resolution}.png" into "sales/vip_hdpi.png".
        /// </summary>
        public string GetSaleSlideImageUrl(string type)
        {
            return template.Replace("{type}", type).Replace("{resolution}", Resolution.currentLowerName);
        }
    }

    [Serializable]
    public class SaleSlide
    {
        public SaleSlide() {}
        
        [JsonProperty]
        public string type { get; private set; }
        [JsonProperty]
        public string data { get; private set; }
        [JsonProperty]
        public string title { get; private set; }
    }
}
