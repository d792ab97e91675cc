/*
 * Handles the two buttons on the local play page: each shows a resume alert when a saved game or
 * sequence exists, and otherwise starts that mode directly.
 */
using DG.Tweening;
using UnityEngine;

namespace Evo.FieldGuide
{
   /// <summary>
   /// Field guide local main page class.
   /// </summary>
   public class FieldGuideLocalMainPage : FieldGuideScrollPage
   {
      private FieldGuideLocalScroll _parent;

      void Awake()
      {
         // Caches this object's CanvasGroup in elementGroup.
         elementGroup = GetComponent<CanvasGroup>();
      }

      void Start()
      {
         // An as-cast, so _parent is null when Parent is not a FieldGuideLocalScroll;
         // OnQuickplayClick depends on it.
         _parent = Parent as FieldGuideLocalScroll;
      }

      /// <summary>
      /// On Quickplay clicked.
      /// </summary>
      public void OnQuickplayClick()
      {
         if (PlatformManager.Instance.HasSavedGame)
         {
            Parent.Manager.ResumeSingleAlert();
         }
         else
         {
            _parent.OpenQuickplay();
         }
      }

      /// <summary>
      /// On Campaign clicked.
      /// </summary>
      public void OnCampaignClick()
      {
         if (PlatformManager.Instance.HasSavedSequence)
         {
            Parent.Manager.ResumeSequenceAlert(); 
         }
         else
         {
            PlatformManager.Instance.LoadCampaignMap();
         }
      }
   }
}
