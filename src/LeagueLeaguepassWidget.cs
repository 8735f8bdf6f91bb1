/*
 * Opens the league pass dialog with an empty string argument when the buy button is pressed.
 */
using Kiss;
using Kiss.Basic;
using UnityEngine;

public class LeagueLeaguepassWidget : MonoBehaviour
{
    public void OnBuyPressed()
    {
        MagicBoxesController.instance.ShowLeaguePassDialog(string.Empty);
    }
}
