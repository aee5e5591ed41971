/*
 * Boss-selection entry: SetAvailable hooks up the click, shows the lock, sets interactability and
 * grays the thumbnail when locked; a click raises the static BossSelected with BossIndex.
 */
using Assets.Game.Scripts.Gameplay;
using UnityEngine;
using UnityEngine.UI;

public class SlimeScollItem : MonoBehaviour
{
    public static event System.Action<int> BossSelected;

    public int BossIndex;

    private Button selfButton;

    [SerializeField]
    private Image _locker;


    [SerializeField]
    private Image _thumbnail;

    private void Start()
    {
    }

    public void SetThumbnail(Sprite thumb)
    {
        _thumbnail.sprite = thumb;
    }

    public void SetAvailable(bool available)
    {
        selfButton = GetComponent<Button>();
        // The click listener is attached here, so clicks do nothing until SetAvailable has run.
        selfButton.onClick.AddListener(OnClick);

        _locker.gameObject.SetActive(!available);
        selfButton.interactable = available;

        if (!available)
        {
            _thumbnail.color = Color.gray;

        }
    }

    private void OnClick()
    {
        BossSelected.SafeInvoke(BossIndex);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
