/*
 * Drives two panels of the player, a programs panel and a description panel, each from a
 * visibility fraction between 0 and 1. The Move methods turn a pixel shift plus the panel's
 * current translation into a fraction. The Set methods clamp it, store it in the fields the Get
 * methods read, and apply opacity or translation depending on orientation. When auto-hide is
 * enabled, opening one panel clears the other's IsProgramsVisible or IsDescriptionVisible flag.
 */
using System;
using Xamarin.Forms;
using Rg.Forms.Extensions.Forms;
using Valtevel.Enums.Screen;

namespace Valtevel.Views.Controls.Players.StreamVideoPlayerWrapper
{
	public partial class StreamVideoPlayerWrapper : ContentView
	{
        void ResetsExpandedContainersPositions ()
        {
            // Snaps both panels to fully open or fully closed from the boolean properties,
            // dropping any partial drag position.
            SetProgramsContainerVisibility(IsProgramsVisible);
            SetDescriptionContainerVisibility(IsDescriptionVisible);
        }

        void MoveProgramsContainer(double shift)
        {
            // A positive shift moves toward hidden. For example, width 300, TranslationX 150 and
            // shift 30 give 1 - 180/300 = 0.4.
            var visibility = 1.0f - (ProgramsContainer.TranslationX + shift) / ProgramsContainer.Width;

            SetProgramsContainerVisibility(visibility);
            HideDescriptionContainerIfNeed();
        }

        void MoveDescriptionContainer(double shift)
        {
            var visibility = 1.0f - (DescriptionContainer.TranslationY + shift) / DescriptionContainer.Height;

            SetDescriptionContainerVisibility(visibility);
            HideProgramsContainerIfNeed();
        }

        double GetProgramsContainerVisibility()
        {
            return _programsContainerVisibility;
        }

        double GetDescriptionContainerVisibility()
        {
            return _descriptionContainerVisibility;
        }

        void SetProgramsContainerVisibility(bool isVisible)
        {
            // The boolean maps to the fully open (1) or fully closed (0) end of the double
            // overload.
            int visibility = isVisible ? 1 : 0;

            SetProgramsContainerVisibility(visibility);

            // Only opening triggers auto-hide of the other panel; closing leaves it untouched.
            if (isVisible) HideDescriptionContainerIfNeed();
        }

        void SetDescriptionContainerVisibility(bool isVisible)
        {
            int visibility = isVisible ? 1 : 0;

            SetDescriptionContainerVisibility(visibility);

            if (isVisible) HideProgramsContainerIfNeed();
        }

        void SetProgramsContainerVisibility(double visibility)
        {
            var programsContainerWidth = ProgramsContainer.Width;

            // Clamping keeps an overshooting drag in range, so -0.2 becomes 0 and 1.3 becomes 1.
            visibility = Math.Min(1.0f, Math.Max(0.0f, visibility));

            // At exactly 0 the panel is hidden entirely rather than left transparent or
            // off-screen.
            ProgramsContainer.IsVisible = visibility > 0.0f;

            _programsContainerVisibility = visibility;

            switch (Orientation)
            {
                case Orientation.Portrait:
                    {
                        // In portrait the panel fades in place instead of sliding.
                        ProgramsContainer.Opacity = visibility;
                        ProgramsContainer.TranslationX = 0.0f;
                        break;
                    }
                default:
                    {
                        ProgramsContainer.Opacity = 1.0f;
                        // Outside portrait it slides right by the hidden fraction: width 300 and
                        // visibility 0.25 give TranslationX 225.
                        ProgramsContainer.TranslationX = programsContainerWidth * (1.0f - visibility);
                        break;
                    }
            }
        }

        void SetDescriptionContainerVisibility(double visibility)
        {
            var descriptionContainerHeight = DescriptionContainer.Height;

            visibility = Math.Min(1.0f, Math.Max(0.0f, visibility));

            DescriptionContainer.IsVisible = visibility > 0.0f;
            // Unlike the programs panel, the description panel's opacity follows visibility in
            // every orientation.
            DescriptionContainer.Opacity = visibility;

            _descriptionContainerVisibility = visibility;

            switch (Orientation)
            {
                case Orientation.Portrait:
                    {
                        DescriptionContainer.TranslationY = 0.0f;
                        break;
                    }
                default:
                    {
                        // Outside portrait it slides down by the hidden fraction of its height.
                        DescriptionContainer.TranslationY = descriptionContainerHeight * (1.0f - visibility);
                        break;
                    }
            }
        }

        void HideProgramsContainerIfNeed()
        {
            if (IsProgramsVisible && IsAutoHideContainersEnabled)
                IsProgramsVisible = false;
        }

        void HideDescriptionContainerIfNeed()
        {
            if (IsDescriptionVisible && IsAutoHideContainersEnabled)
                IsDescriptionVisible = false;
        }

        /// <summary>
        /// Returns true when the target is the second element itself; otherwise it defers to
        /// HasParent, passing this view and -1.
        /// </summary>
        bool EqualsElementOrParents(Element targetElement, Element secondElement)
        {
            if (targetElement == secondElement)
                return true;
            else
                return targetElement.HasParent(secondElement, this, -1);
        }
    }
}
