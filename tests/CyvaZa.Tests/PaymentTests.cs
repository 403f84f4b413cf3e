/*
 * Drives the purchase screens, then reads or changes the server's orders, cards and wallets
 * through InStore. A purchase leaves an unpaid order on the server. Tests fetch it with LastOrder
 * and mark it paid with MarkPaid, and only then check the balance, enrolment or plan that the
 * payment grants. SaveCard puts a card straight into the user's customer record, so the saved-card
 * list can be tested without typing a card in. OpenPayments logs in and walks Menu → Payments, and
 * can go on to a second tab.
 */
using System;
using System.Linq;
using CyvaZa.Device;
using Server;
using Xunit;

namespace CyvaZa.Tests
{
    /// <summary>
    /// Shares the one Backend with the other device tests, so the store's orders and cards carry
    /// over from test to test.
    /// </summary>
    [Collection("device")]
    public class PaymentTests
    {
        readonly Backend backend;

        public PaymentTests(Backend backend) => this.backend = backend;

        /// <summary>
        /// The card id joins the expiry year and the user id. The last four digits "4242" are the
        /// text tests tap to choose this card, and the expiry month is 12.
        /// </summary>
        void SaveCard(User user, int expYear) =>
            backend.InStore(s => s.CustomerOf(user.Id).Cards.Add(new Card("card_" + expYear + user.Id, "Visa", "4242", 12, expYear, "T")));

        /// <summary>
        /// Returns this user's newest order in store order; Last throws if the user has none.
        /// </summary>
        Order LastOrder(User user) => backend.InStore(s => s.Orders.Last(o => o.UserId == user.Id));

        /// <summary>
        /// If MarkOrderPaid returns false, the test fails here rather than later at a balance
        /// check.
        /// </summary>
        void MarkPaid(Order order) => Assert.True(backend.InStore(s => s.MarkOrderPaid(order.Id)));

        Driver OpenPayments(User user, string tab = null)
        {
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Payments");
            // Without a tab argument, the payments page stays on its first tab, course plans.
            if (tab != null)
                phone.Tap(tab);
            return phone;
        }

        [Fact]
        public void B1_Payments_ShowsTabsAndMinutes()
        {
            var user = backend.NewUser();
            // The wallet is set on the user object before login, so the page shows these minutes
            // when it first loads.
            user.Wallet.MinutesOfTutoring = 90;
            user.Wallet.MinutesOfGroupClass = 30;
            var phone = OpenPayments(user);
            var screen = phone.Screen();
            Assert.Contains("Tab Course plans (selected)", screen);
            Assert.Contains("Tab Study credits", screen);
            Assert.Contains("IndMinuteText: 90", screen);
            Assert.Contains("GroupMinuteText: 30", screen);
        }

        [Fact]
        public void B2_Plans_ShowsPurchaseablePlansWithCents()
        {
            var phone = OpenPayments(backend.NewUser());
            Assert.True(phone.WaitFor("Label: Starter"), phone.Screen());
            // Prices keep their cents: 49.50 for the first plan, and 89.00 for the plan after the
            // swipe.
            Assert.Contains("49.50]", phone.Screen());
            // The one-on-one course plan bought in B5 is not listed among these plans.
            Assert.DoesNotContain("One on One Course", phone.Screen());
            // Swiping the list moves to the next plan, and swiping back returns to the first.
            phone.Run("swipe SubPListView");
            Assert.Contains("Label: Plus", phone.Screen());
            Assert.Contains("89.00]", phone.Screen());
            phone.Run("swipe SubPListView back");
            Assert.Contains("Label: Starter", phone.Screen());
        }

        [Fact]
        public void B3_BuyPlan_WithSavedCard_IsUnpaidUntilMarkedPaid()
        {
            var user = backend.NewUser();
            // An expiry three years ahead keeps the card out of the expired-card filter tested at
            // the end of this class.
            SaveCard(user, DateTime.UtcNow.Year + 3);
            var phone = OpenPayments(user);
            phone.Tap("Purchase");
            // Tapping the last four digits picks the saved card instead of a new one.
            phone.Tap("4242");
            phone.Tap("ConfirmButton");
            Assert.True(phone.WaitFor("ALERT Note: Payments may take a few moments to update your plan"), phone.Screen());
            phone.Answer("OK");
            Assert.Contains("== NavigationPage > TabbedHomePage > IconTabBarItemBase \"Menu\" > PaymentTabbedPage", phone.Screen());
            var order = LastOrder(user);
            // The order is for plan 1, with the card pay type, and stays unpaid until the server
            // marks it paid.
            Assert.Equal(("plan", 1, "stripe", false), (order.Kind, order.ItemId, order.PayType, order.Paid));
            MarkPaid(order);
            // Marking the order paid is what credits the minutes; the test expects 120 tutoring
            // minutes on this new user.
            Assert.Equal(120, user.Wallet.MinutesOfTutoring);
        }

        [Fact]
        public void B4_BuyCredits_WithAlipay_OpensPaymentAndBalanceRisesWhenPaid()
        {
            var user = backend.NewUser();
            var phone = OpenPayments(user, "Study credits");
            // A new user starts with no credits.
            Assert.True(phone.WaitFor("TotalCreditsCount: 0"), phone.Screen());
            phone.Tap("50");
            phone.Tap("Alipay");
            Assert.Contains("CreditText: You are purchasing 50 credits", phone.Screen());
            phone.Tap("ConfirmButton");
            Assert.True(phone.WaitFor("ALERT Note: Payments may take a few moments"), phone.Screen());
            var order = LastOrder(user);
            // This pay type hands off to a browser at the server's /pay/ page for the order id,
            // instead of charging a saved card.
            Assert.Contains("Browser opens " + backend.Server.Url + "/pay/" + order.Id, phone.Screen());
            phone.Answer("OK");
            Assert.Equal(("credits", "alipay", false), (order.Kind, order.PayType, order.Paid));
            MarkPaid(order);
            // Going back returns to the credits tab, which must now show the 50 credits that the
            // paid order granted.
            phone.Tap("_backButton");
            Assert.True(phone.WaitFor("TotalCreditsCount: 50"), phone.Screen());
        }

        [Fact]
        public void B5_BuyCoursePlan_PaidOrder_ShowsThanksAndEnrols()
        {
            var user = backend.NewUser();
            SaveCard(user, DateTime.UtcNow.Year + 3);
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Courses");
            Assert.True(phone.WaitFor("Algebra I"), phone.Screen());
            phone.Tap("Algebra I");
            phone.Tap("Purchase One on One Course");
            Assert.True(phone.WaitFor("One on One Course: Algebra I"), phone.Screen());
            phone.Tap("Purchase");
            phone.Tap("4242");
            // The OrderPlaced hook marks the order paid as soon as the server records it, so the
            // app sees a paid order and shows its modal page. The hook is cleared in finally
            // because the store is shared.
            backend.Store.OrderPlaced = o => backend.Store.MarkOrderPaid(o.Id);
            try
            {
                phone.Tap("ConfirmButton");
                Assert.True(phone.WaitFor("== PaymentModalPage"), phone.Screen());
            }
            finally { backend.Store.OrderPlaced = null; }
            // Paying for the course plan must enrol the user in course 1.
            Assert.True(backend.InStore(s => s.Enrolled(user.Id, 1)));
        }

        [Fact]
        public void B6_AddCard_RefusesBadEntriesAndReportsUnsavedCardThenSavesAndListsIt()
        {
            var user = backend.NewUser();
            var phone = OpenPayments(user, "Study credits");
            phone.Tap("100");
            phone.Type("CardName", "Test User");
            // This number is one digit off the number accepted later, and it must bring up the
            // incorrect-number alert.
            phone.Type("CC", "4242424242424241");
            // The year is typed as its last two digits, three years ahead.
            phone.Type("MonthYear", "12/" + (DateTime.UtcNow.Year + 3) % 100);
            phone.Type("CVC", "123");
            phone.Tap("Add");
            Assert.True(phone.WaitFor("ALERT Alert: Your card number is incorrect."), phone.Screen());
            phone.Answer("OK");
            phone.Type("CC", "4242424242424242");
            // Month 0 brings no alert, but the form stays open, so no card is added.
            phone.Type("MonthYear", "0/" + (DateTime.UtcNow.Year + 3) % 100);
            phone.Tap("Add");
            Assert.DoesNotContain("ALERT", phone.Screen());
            Assert.Contains("== CardAddingPage", phone.Screen());
            phone.Type("MonthYear", "12/" + (DateTime.UtcNow.Year + 3) % 100);
            // The server drops the sign-in for a moment, so it refuses to save the card.
            var tokens = backend.EndSignIns(user);
            phone.Tap("Add");
            Assert.True(phone.WaitFor("ALERT Alert: Your card could not be saved."), phone.Screen());
            phone.Answer("OK");
            Assert.Contains("== CardAddingPage", phone.Screen());
            // Putting the ended tokens back restores the same phone's sign-in without logging in
            // again.
            backend.InStore(s => tokens.ForEach(t => s.Tokens[t] = user.Id));
            phone.Tap("Add");
            Assert.True(phone.WaitFor("== ConfirmCredits"), phone.Screen());
            // Single also proves that the refused attempts stored no card.
            Assert.Equal("4242", backend.InStore(s => s.CustomerOf(user.Id).Cards.Single().Last4));
            phone.Tap("_backButton");
            phone.Tap("Course plans");
            phone.Tap("Purchase");
            Assert.Contains("Existing cards:", phone.Screen());
            // The saved card is then offered for a plan purchase, labelled with its expiry year.
            Assert.Contains("Label: " + (DateTime.UtcNow.Year + 3), phone.Screen());
        }

        [Fact]
        public void B7_ActivePlans_ShowsNextPaymentAndRenewsThroughAlipay()
        {
            // Uses an account already in the store, found by its email, for its active plan.
            var user = backend.Store.FindUser("amy@example.com");
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Active Plan");
            Assert.True(phone.WaitFor("Label: Starter"), phone.Screen());
            Assert.Contains("01/01/2027", phone.Screen());
            // Tapping the plan's price starts a renewal, and the answer picks the browser pay
            // type.
            phone.Tap("49.50");
            phone.Answer("Alipay");
            Assert.True(phone.WaitFor("Browser opens"), phone.Screen());
            var order = LastOrder(user);
            Assert.Contains("Browser opens " + backend.Server.Url + "/pay/" + order.Id, phone.Screen());
            // The renewal is recorded as its own kind of order and stays unpaid.
            Assert.Equal(("renewal", false), (order.Kind, order.Paid));
        }

        [Fact]
        public void SavedCards_HideExpiredOnes()
        {
            var user = backend.NewUser();
            // A card that expired last year must be filtered out, so the purchase page shows no
            // saved-card section at all.
            SaveCard(user, DateTime.UtcNow.Year - 1);
            var phone = OpenPayments(user);
            phone.Tap("Purchase");
            Assert.DoesNotContain("Existing cards:", phone.Screen());
        }
    }
}
