/*
 * Shows the ammo count as a row of child icons under this object, rebuilt when LevelManager
 * announces a new amount and recolored when ammo is consumed. A new amount is stored in _ammo, and
 * if the lobby is showing the rebuild waits, with _ammoIsSet left false, until Lobby reports its
 * buttons hidden. A rebuild destroys the old icons and spawns new ones through a coroutine.
 * Handlers subscribed in Awake are removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AmmoDisplay : MonoBehaviour
{
    public GameObject UnitPrefab;

    private int _ammo;
    public Color AvailableColor;
    public Color UnavailableColor;

    private bool _ammoIsSet;

    private void Awake()
    {
        LevelManager.SetAmmo += OnAmmoSet;
        LevelManager.AmmoConsumed += OnAmmoConsumed;


        Lobby.ButtonsShown += OnLobbyButtonsShown;
    }

    private void OnLobbyButtonsShown(bool shown)
    {
        if (shown == true)
            return;

        // Rebuilds only when an amount arrived while the lobby was up and has not been drawn yet.
        if (_ammoIsSet == false)
            SetAmmo(_ammo);
    }

    private void SetAmmo(int amount)
    {
        foreach (Transform tr in transform)
        {
            // Destroy takes effect at the end of the frame, so these children still count in
            // childCount until then.
            Destroy(tr.gameObject);
        }

        // Stops an earlier spawning coroutine so two of them don't add icons together.
        StopAllCoroutines();
        StartCoroutine(CreateAmmoDisplay(amount));

        _ammoIsSet = true;
    }

    private void OnAmmoSet(int amount)
    {
        _ammo = amount;
        _ammoIsSet = false;
        if (MonoSingleton<Lobby>.instance.isShowing)
            return;

        SetAmmo(_ammo);

    }

    private void OnAmmoConsumed()
    {
        if (transform.childCount == 0)
            return;

        // Grays the first (icons minus remaining ammo) children, so 5 icons with 3 ammo left color
        // children 0 and 1; a negative count, as while icons are still spawning, grays none.
        int unavailableCount = transform.childCount - LevelManager.instance.GetAmmo();
        for (int i = 0; i < unavailableCount; i++)
        {
            transform.GetChild(i).GetComponent<Image>().color = UnavailableColor;
        }
    }

    IEnumerator CreateAmmoDisplay(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // The wait comes before each icon, so 10 icons take 0.4 seconds of scaled time to
            // appear.
            yield return new WaitForSeconds(0.04f);
            GameObject newAmmo = Instantiate(UnitPrefab, transform);
            newAmmo.GetComponent<Image>().color = AvailableColor;
        }
    }

    private void OnDestroy()
    {
        LevelManager.SetAmmo -= OnAmmoSet;
        LevelManager.AmmoConsumed -= OnAmmoConsumed;
        Lobby.ButtonsShown -= OnLobbyButtonsShown;
    }
}
