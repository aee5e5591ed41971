/*
 * Plays a success animation on enable. The object takes the slime material, moves toward a point
 * scaled from the node controller's position, shrinks away, hands off to explosion particles and
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class SuccessShot : MonoBehaviour
{
   [SerializeField] private MeshRenderer _renderer;
   [SerializeField] private GameObject _explosionParticles;
   [SerializeField] private float _duration = 0.3f;

   private void OnEnable()
   {
      _renderer.material = SlimeBallController.instance.GetSlimeMaterial();
      StartCoroutine(AnimationSequence());
   }

   IEnumerator AnimationSequence()
   {
      Vector3 pos = FindObjectOfType<SlimeBallNodeController>().transform.position * 0.6f;
      pos.x = 0;
      pos.z = 1.97f;
      
      LeanTween.move(gameObject, pos, _duration).setEaseOutBack();
      yield return new WaitForSeconds(_duration * 0.5f);
      LeanTween.scale(gameObject, Vector3.zero, 0.1f);
      yield return new WaitForSeconds(_duration * 0.4f);
      // Detached first so the particles outlive the Destroy below. With the default 0.3 duration,
      // the object is removed about 1.17 seconds after it is enabled.
      _explosionParticles.transform.SetParent(transform.parent);
      _explosionParticles.transform.localScale = Vector3.one * 0.1f;
      _explosionParticles.SetActive(true);
      yield return new WaitForSeconds(_duration * 3f);
      Destroy(gameObject);
   }
}
