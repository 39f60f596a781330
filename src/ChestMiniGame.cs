/*
 * Runs a six-press combination lock. Each worm button press copies that button's worm sprite into
 * the next of six slots and records the button's index. After the sixth press the recorded
 * sequence is compared with a fixed required order. A match shows success, opens the chest and
 * advances the game state while saving is active, and offers the complete button. A mismatch shows
 * the failure mark and clears the slots for a new try. Setup wires the buttons once, and Init
 * resets the slots and progress each time the window opens.
 */
using UnityEngine;

public class ChestMiniGame : MiniGame {

    public GameObject[] selectedWorms;
    public GameObject[] wormButtons;
    public GameObject[] worms;
    public GameObject yesGameObject;
    public GameObject noGameObject;
    public GameObject openedChest;
    public GameObject chestClicker;

    private int currentIndex;
    private int[] selectedIndexes;
    private int[] correctSelectedIndexes;

    public override void Setup() {
        base.Setup();
        foreach (GameObject button in wormButtons)
        {
            button.GetComponent<ClickController>().OnClick = WormButtonAction;
        }

        selectedIndexes = new int[6];
        // Required button indices for slots 0 to 5 in order, so the right buttons pressed in
        // another order still fail.
        correctSelectedIndexes = new int[6] {6, 8, 4, 2, 5, 3};
    }

    public override void Init() {
        base.Init();
        foreach (GameObject worm in selectedWorms)
        {
            worm.GetComponent<SpriteRenderer>().sprite = null;
            yesGameObject.SetActive(false);
            noGameObject.SetActive(false);
        }

        currentIndex = 0;

        for (int i = 0; i < 6; i++)
        {
            selectedIndexes[i] = -1;
        }
    }


    void WormButtonAction(GameObject sender, Vector2 point)
    {
        // A solved lock takes no more presses until the window opens again.
        if (currentIndex == 6)
        {
            return;
        }

        // Any press after a failed attempt hides the failure mark left from that attempt.
        if (noGameObject.activeSelf)
        {
            noGameObject.SetActive(false);
        }

        // The button's position in wormButtons picks the sprite at the same position in worms, so
        // both arrays must list the worms in the same order.
        int index = System.Array.IndexOf(wormButtons, sender);
        selectedWorms[currentIndex].GetComponent<SpriteRenderer>().sprite = worms[index].GetComponent<SpriteRenderer>().sprite;
        selectedIndexes[currentIndex] = index;

        currentIndex++;

        if (currentIndex == 6)
        {
            bool isCorrect = true;
            for (int i = 0; i < 6; i++)
            {
                if (selectedIndexes[i] != correctSelectedIndexes[i])
                {
                    isCorrect = false;
                    break;
                }
            }

            if (isCorrect)
            {
                if (Persistent.SaveActive)
                {
                    yesGameObject.SetActive(true);
                    openedChest.SetActive(true);
                    chestClicker.SetActive(true);

                    Singleton<GameStatesManager>.Instance.GoToNextGameState();

                }

                closeButton.GetComponent<MinigameCloseButton>().ShowCompleteButton();
            }
            else
            {
                noGameObject.SetActive(true);
                for (int i = 0; i < 6; i++)
                {
                    selectedIndexes[i] = -1;
                }

                foreach (GameObject worm in selectedWorms)
                {
                    worm.GetComponent<SpriteRenderer>().sprite = null;
                }
                
                currentIndex = 0;
            }


        }
    }


}
