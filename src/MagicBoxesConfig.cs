/*
 * Holds the list of magic box packs. ResetPacks replaces the list's contents in place and then
 * restarts magic box controller initialization on a coroutine.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Kiss.Config;
using Mellemex.Utils;

namespace Kiss
{
    public class MagicBoxesConfig
    {
        public MagicBoxesConfig(List<MagicBox> newPacks)
        {
            magicBoxPacks = newPacks;
        }

        public List<MagicBox> magicBoxPacks { get; private set; }

        public void ResetPacks(List<MagicBox> newPacks)
        {
            // Creates the list if the constructor was given null, so that Clear and AddRange have
            // a list to work on.
            if (magicBoxPacks == null)
                magicBoxPacks = new List<MagicBox>();

            magicBoxPacks.Clear();
            magicBoxPacks.AddRange(newPacks);

            // Initialization runs on a coroutine host with a fresh ProgressState, so ResetPacks
            // returns before it finishes.
            CoroutinesHost.StartCoroutine(MagicBoxesController.instance.Initialize(new ProgressState()));

        } 
    }
}
