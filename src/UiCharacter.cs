/*
 * Serializable record that ties a character behaviour to its turn counter and score text UI. The
 * constructor sets only those three references, so isCounting starts false and tilesCountThisFrame
 * starts at 0.
 */
using System;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.UI;
using UnityEngine;

[Serializable]
public class UiCharacter
{
    public CharacterBehaviour character;
    public CharacterTurnCounterTextController turnUi;
    public CharacterScoreTextController counterUi;
    public bool isCounting;
    public int tilesCountThisFrame;

    public UiCharacter(CharacterBehaviour _character, CharacterTurnCounterTextController _turnUi, CharacterScoreTextController _counterUi)
    {
        this.character = _character;
        this.turnUi = _turnUi;
        this.counterUi = _counterUi;
    }
}
