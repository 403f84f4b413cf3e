/*
 * Xamarin.Forms content view built from a quiz item; it stores the question's text after loading
 * its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.entity;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CQQuesText : ContentView
    {
        private string HtmlString;

        public CQQuesText(QuizDatum quizDatum)
        {
            InitializeComponent();
            // A null quizDatum or null Question throws a NullReferenceException here.
            HtmlString = quizDatum.Question.Text;
        }
    }
}
