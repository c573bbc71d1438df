/*
 * Keeps a text label showing the shared state's "coins" value, set in Start and refreshed on every
 * state change event.
 */
using TMPro;
using UnityEngine;
using GameCore;

public class CoinsUI : MonoBehaviour
{
    public GameCurrentState State;
    public TextMeshProUGUI text;
    void Start()
    {
        State.StateChanged += OnStateChanged;
        text.text = State.GetState("coins");
    }

    private void OnStateChanged()
    {
        text.text = State.GetState("coins");
    }
}
