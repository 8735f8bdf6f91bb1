/*
 * Shows a place line built from a city and a country, hiding the whole object when both are empty
 * or when the entry is the player's own and is marked hidden.
 */
using Kiss.Config;
using Kiss.Stats;
using UnityEngine;

namespace Kiss.UI
{
    public class CityCountry : MonoBehaviour
    {
        [SerializeField]
        private TextWithImages _city;
        [SerializeField]
        private TextWithImages _country;

        public void Setup(string city, string country, bool isMe = false, bool isHide = false)
        {
            gameObject.SetActive(!(string.IsNullOrEmpty(city) && string.IsNullOrEmpty(country)) && !(isMe && isHide));

            if (string.IsNullOrEmpty(city))
            {
                _city.textWithImages = string.Empty;
            }
            else
            {
                // The separator is added only when a country follows, so "Oslo" with "Norway"
                // reads "Oslo, Norway" and a lone city has no trailing comma.
                _city.textWithImages = string.IsNullOrEmpty(country) ? city : city + ", ";
            }

            _country.textWithImages = string.IsNullOrEmpty(country) ? string.Empty : country;
        }
    }
}
