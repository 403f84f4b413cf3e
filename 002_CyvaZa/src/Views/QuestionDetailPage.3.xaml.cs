using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Net.Http.Headers;
using EasyPayment.Resx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using CyvaZa.Api;
using CyvaZa.DependencyServices;
using CyvaZa.Helpers;
using CyvaZa.Models;
using CyvaZa.Services;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using CyvaZa.ViewModels.Exam;
using CyvaZa.ViewModels.Question;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    public partial class QuestionDetailPage : ContentPageBase
    {
        #region ↓↓Score list item template ---------------------------------------------------------------------
        private DataTemplate CreateScoreItemTemplate()
        {
            // The factory runs once per list item, so each row gets its own controls, bound to
            // that item's ScoreLabel, Score, Color and MaxScore.
            return new DataTemplate(() =>
            {
                // Negative spacing pulls the bar row up under the caption, partly cancelling the
                // caption's bottom margin.
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = -10
                };

                var scoreLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                scoreLabel.SetBinding(Label.TextProperty, "ScoreLabel");
                itemLayout.Children.Add(scoreLabel);

                var scoreGrid = new Grid();
                // The outer columns are fixed at 30, so longer numbers are cut off rather than
                // wrapped.
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                // The lower bound is always shown as zero and is not bound to the item.
                var minScoreLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "0",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(minScoreLabel, 0);
                scoreGrid.Children.Add(minScoreLabel);

                // Scale enlarges only the drawn bar, not its layout slot: a 90 wide bar is drawn
                // about 270 wide and 3 times as thick, so it can spill past its column.
                var scoreBar = new ProgressBar
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Scale = 3,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 90
                };
                Grid.SetColumn(scoreBar, 1);
                // Xamarin.Forms clamps Progress to the range 0 to 1, so Score must already be a
                // fraction of the maximum (for example 0.75 for 6 of 8), not the raw score.
                scoreBar.SetBinding(ProgressBar.ProgressProperty, "Score");
                scoreBar.SetBinding(ProgressBar.ProgressColorProperty, "Color");
                scoreGrid.Children.Add(scoreBar);

                var maxScoreLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(maxScoreLabel, 2);
                maxScoreLabel.SetBinding(Label.TextProperty, "MaxScore");
                scoreGrid.Children.Add(maxScoreLabel);

                itemLayout.Children.Add(scoreGrid);
                return itemLayout;
            });
        }
        #endregion
    }
}
