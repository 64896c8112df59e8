/*
 * Play-mode generator. It sets autoplay from the closet's game mode, then asks the selected bundle
 * to update its music. Once that is done, it builds the notes, hands them to the judgement and
 * starts the music. Each frame it moves and shows notes and handles speed changes only while the
 * music is playing.
 */
using TMPro;
using UnityEngine;

public class NoteGenerator : Generator
{
    #region Serialize Field
    [SerializeField] private TMP_Text cardText;
    #endregion

    public static new NoteGenerator Instance { get; private set; }

    private new void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void StartGenerator()
    {
        Judgement.isEditor = false;
        judgement.SwitchAutoPlay(BundlePackage.closet.gameMode == GAMEMODE.AUTO);

        MusicBundle bundle = BundlePackage.user.selectedBundle;
        // The order matters: the generator is built from the bundle before its noteList goes to
        // the judgement, and the music starts last.
        bundle.UpdateMusic(() =>
        {
            SetupGenerator(bundle);
            judgement.SetupNote(noteList);
            music.Play();
        });
    }

    private void Update()
    {
        // Nothing moves before the music starts or after it stops.
        if (music.isPlaying)
        {
            UpdateMove();
            ShowingNote();
            ChangeSpeed();
        }
    }

    public void ActiveCard(CARD card)
    {
        // Shows the card's enum name.
        cardText.text = card.ToString();
    }
}
