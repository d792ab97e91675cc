using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
   /// <summary>
   /// Field guide local scroll class.
   /// </summary>
   public class FieldGuideLocalScroll : FieldGuideScroll
   {
      public FieldGuideLocalMainPage   MainPage;
      public FieldGuideQuickPlay       QuickplayScreen;

      void Start()
      {
         // Start and OnOpenTween both reset to the main page so the scroll always opens there, not
         // on the last page viewed.
         MainPage.SetPageVisible(true);
         QuickplayScreen.SetPageVisible(false);
      }

      /// <summary>
      /// On back button press.
      /// </summary>
      public void BackClick()
      {
         Manager.CloseLocalScroll();
      }

      /// <summary>
      /// On Open main page.
      /// </summary>
      public void OpenMain()
      {
         // Already showing main; returning avoids replaying its open animation.
         if (MainPage.Visible)
         {
            return;
         }

         // Quickplay is closed before main opens so only one page is visible at a time.
         if (QuickplayScreen.Visible)
         {
            QuickplayScreen.ClosePage();
         }

         MainPage.OpenPage();
      }

      /// <summary>
      /// On Open quickplay page.
      /// </summary>
      public void OpenQuickplay()
      {
         // Mirrors OpenMain: a second click on an open quickplay page does nothing.
         if (QuickplayScreen.Visible)
         {
            return;
         }

         if (MainPage.Visible)
         {
            MainPage.ClosePage();
         }

         QuickplayScreen.OpenPage();
      }

      /// <summary>
      /// Open scroll.
      /// </summary>
      public override void OnOpenTween()
      {
         MainPage.SetPageVisible(true);
         QuickplayScreen.SetPageVisible(false);
      }
   }
}
