// Stand-in for the backend's billing API (credit packages, plans, subscriptions, saved cards; every order stays unpaid until a test marks it paid) and for Stripe's card tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
        public int Credits { get; set; }
        public string Currency { get; set; }
    }

    public sealed class Plan
    {
        public int Id { get; set; }
        public string PlanName { get; set; }
        /// <summary>In cents.</summary>
        public int Amount { get; set; }
        public string Description { get; set; }
        public List<string> Features { get; set; } = new List<string>();
        public List<string> FeatureDescription { get; set; } = new List<string>();
        public int MinutesOfTutoring { get; set; }
        public int MinutesOfGroupClass { get; set; }
        public int NumberOfFullCourses { get; set; }
        public bool IsPurchaseable { get; set; }
        /// <summary>A course's own plan: not listed, bought only with the code its course gives.</summary>
        public bool CourseOnly { get; set; }
    }

    public sealed class Wallet
    {
        public int Balance { get; set; }
        public int MinutesOfTutoring { get; set; }
        public int MinutesOfGroupClass { get; set; }
    }

    public sealed record Card(string Id, string Brand, string Last4, int ExpMonth, int ExpYear, string Name);

    public sealed class Customer
    {
        public string Id { get; set; }
        public string DefaultSource { get; set; }
        public List<Card> Cards { get; set; } = new List<Card>();
    }

    public sealed class Subscription
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int PlanId { get; set; }
        public int? CourseId { get; set; }
        public int Payments { get; set; }
        public string PaymentSource { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime? NextPayAt { get; set; }
    }

    public sealed class Order
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        /// <summary>"credits" (ItemId a product), "plan" (ItemId a plan) or "renewal" (ItemId a subscription).</summary>
        public string Kind { get; set; }
        public int ItemId { get; set; }
        public int Quantity { get; set; }
        public int? CourseId { get; set; }
        public string PayType { get; set; }
        public string CardId { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool Paid { get; set; }
    }

    public sealed record CoursePlanCode(string Code, int UserId, int PlanId, int CourseId);

    public sealed partial class Store
    {
        public string SigningSalt { get; set; }
        public List<Product> Products { get; set; } = new List<Product>();
        public List<Plan> Plans { get; set; } = new List<Plan>();
        public Dictionary<int, Customer> Customers { get; set; } = new Dictionary<int, Customer>();
        public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
        public List<Order> Orders { get; } = new List<Order>();
        public List<CoursePlanCode> CoursePlanCodes { get; } = new List<CoursePlanCode>();
        public Dictionary<string, Card> CardTokens { get; } = new Dictionary<string, Card>();
        /// <summary>Called with each new order before it is answered; a test may call MarkOrderPaid from it.</summary>
        public Action<Order> OrderPlaced { get; set; }

        public Wallet WalletOf(int userId) => Users.First(u => u.Id == userId).Wallet;

        public Customer CustomerOf(int userId) => Customers.TryGetValue(userId, out var customer) ? customer : Customers[userId] = new Customer { Id = "cus_" + NewId()[..14] };

        public string CoursePlanCode(int userId, int planId, int courseId)
        {
            var code = CoursePlanCodes.FirstOrDefault(c => c.UserId == userId && c.PlanId == planId && c.CourseId == courseId);
            if (code == null)
                CoursePlanCodes.Add(code = new CoursePlanCode(NewId()[..8].ToUpperInvariant(), userId, planId, courseId));
            return code.Code;
        }

        public Order NewOrder(int userId, string kind, int itemId, int quantity, int? courseId, string payType, string cardId)
        {
            var order = new Order { Id = Orders.Count + 1, UserId = userId, Kind = kind, ItemId = itemId, Quantity = quantity, CourseId = courseId, PayType = payType, CardId = cardId, CreatedAt = DateTime.UtcNow };
            Orders.Add(order);
            OrderPlaced?.Invoke(order);
            return order;
        }

        /// <summary>The billing stand-in's only way to take a payment: a test calls it; then the order's credits, plan or renewal are given. False if unknown or already paid.</summary>
        public bool MarkOrderPaid(int orderId)
        {
            var order = Orders.FirstOrDefault(o => o.Id == orderId);
            if (order == null || order.Paid)
                return false;
            order.Paid = true;
            var wallet = WalletOf(order.UserId);
            var now = DateTime.UtcNow;
            if (order.Kind == "credits")
                wallet.Balance += Products.First(p => p.Id == order.ItemId).Credits * order.Quantity;
            else
            {
                var subscription = order.Kind == "renewal" ? Subscriptions.First(s => s.Id == order.ItemId) : null;
                if (subscription == null)
                {
                    Subscriptions.Add(subscription = new Subscription
                    {
                        Id = Subscriptions.Select(s => s.Id).DefaultIfEmpty().Max() + 1, UserId = order.UserId, PlanId = order.ItemId, CourseId = order.CourseId,
                        PaymentSource = order.PayType, CreatedAt = now
                    });
                    if (order.CourseId != null)
                        Enrol(order.UserId, order.CourseId.Value);
                }
                var plan = Plans.First(p => p.Id == subscription.PlanId);
                subscription.Payments++;
                subscription.UpdatedAt = now;
                subscription.NextPayAt = (subscription.NextPayAt ?? now).AddMonths(1);
                wallet.MinutesOfTutoring += plan.MinutesOfTutoring;
                wallet.MinutesOfGroupClass += plan.MinutesOfGroupClass;
            }
            return true;
        }
    }

    public static class Payments
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/v1/tokens", async (HttpContext context) =>
            {
                // Stripe accepts only a real API key and answers 401 for an unknown one. This stub
                // takes any value after "Bearer " and refuses a request only when that prefix is
                // missing or the body is not a form.
                if (!context.Request.Headers.Authorization.ToString().StartsWith("Bearer ") || !context.Request.HasFormContentType)
                    return Wire.Json(new { error = new { type = "invalid_request_error", message = "You did not provide an API key." } }, 401);
                var form = await context.Request.ReadFormAsync();
                string number = form["card[number]"], cvc = form["card[cvc]"];
                int.TryParse(form["card[exp_month]"], out var month);
                int.TryParse(form["card[exp_year]"], out var year);
                year += year is >= 0 and < 100 ? 2000 : 0;
                var now = DateTime.UtcNow;
                if (string.IsNullOrEmpty(number) || number.Length < 12 || number.Length > 19 || !number.All(char.IsDigit) || !Luhn(number))
                    return CardError("incorrect_number", "Your card number is incorrect.", "number");
                if (month < 1 || month > 12)
                    return CardError("invalid_expiry_month", "Your card's expiration month is invalid.", "exp_month");
                if (year < now.Year || year == now.Year && month < now.Month)
                    return CardError("invalid_expiry_year", "Your card's expiration year is invalid.", "exp_year");
                if (string.IsNullOrEmpty(cvc) || cvc.Length < 3 || cvc.Length > 4 || !cvc.All(char.IsDigit))
                    return CardError("invalid_cvc", "Your card's security code is invalid.", "cvc");
                // Stripe also names Discover, JCB, Diners Club and UnionPay cards, and it counts
                // 2-series numbers as MasterCard. This stub knows only the 4, 5, 34 and 37
                // prefixes and calls every other number Unknown, so such test cards come back with
                // brand Unknown.
                var brand = number[0] == '4' ? "Visa" : number[0] == '5' ? "MasterCard" : number.StartsWith("34") || number.StartsWith("37") ? "American Express" : "Unknown";
                var card = new Card("card_" + Store.NewId()[..24], brand, number[^4..], month, year, form["card[name]"]);
                var token = "tok_" + Store.NewId()[..24];
                store.CardTokens[token] = card;
                // Stripe reports the card's real funding type, such as debit or prepaid. Here
                // funding is fixed to credit, and the token carries only the fields listed below.
                return Wire.Json(new
                {
                    id = token, @object = "token", client_ip = context.Connection.RemoteIpAddress?.ToString(), created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), livemode = false, type = "card", used = false,
                    card = new { id = card.Id, @object = "card", brand = card.Brand, last4 = card.Last4, exp_month = card.ExpMonth, exp_year = card.ExpYear, name = card.Name, funding = "credit" }
                });
            });

            app.MapGet("/pay/{orderId:int}", (int orderId) =>
            {
                var order = store.Orders.FirstOrDefault(o => o.Id == orderId);
                return order == null ? Results.NotFound() : Results.Content(
                    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Order {order.Id}</title></head><body><h1>Order {order.Id}</h1><p>{(order.Paid ? "Paid." : "Awaiting payment.")}</p></body></html>",
                    "text/html; charset=utf-8");
            });

            var api = app.MapGroup("/api").RequireToken(store);

            api.MapGet("/ielts/product/list", (HttpContext context) =>
            {
                var user = context.Session().User;
                return Wire.Json(new
                {
                    account = new { user_id = user.Id, balance = store.WalletOf(user.Id).Balance },
                    products = store.Products.Select((p, i) => new { id = p.Id, name = p.Name, price = p.Price, credits = p.Credits, currency = p.Currency, index = i })
                });
            });

            api.MapPost("/ielts/order/pay/{productId:int}/{quantity:int}", async (HttpContext context, int productId, int quantity) =>
            {
                var session = context.Session();
                var body = await Courses.Read(context.Request);
                var product = store.Products.FirstOrDefault(p => p.Id == productId);
                if (product == null || quantity < 1)
                    return Wire.Error(404, "No such product.");
                if (Wire.Text(body, "timestamp") is not string timestamp || Wire.Text(body, "sign") is not string sign
                    || Wire.Int(body, "user_id") != session.User.Id)
                    return Wire.Error(400, "The order is incomplete.");
                var expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes($"{productId}{timestamp}{quantity}{session.User.Id}{store.SigningSalt}{session.Token}")));
                if (!string.Equals(sign, expected, StringComparison.OrdinalIgnoreCase))
                    return Wire.Error(403, "The order's signature does not match.");
                if (!long.TryParse(timestamp, out var seconds) || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - seconds) > 600)
                    return Wire.Error(403, "The order has expired.");
                var payType = Wire.Int(body, "payment_type") switch { 4 => "stripe", 1 => "wechat", 2 => "alipay", _ => null };
                if (payType == null)
                    return Wire.Error(422, "Choose a payment method.");
                var card = payType == "stripe" ? CardOf(store, session.User.Id, Wire.Text(body, "token")) : null;
                if (payType == "stripe" && card == null)
                    return Wire.Error(402, "Add a card first.");
                var order = store.NewOrder(session.User.Id, "credits", productId, quantity, null, payType, card?.Id);
                return Wire.Json(new { user_id = session.User.Id.ToString(), order_id = order.Id.ToString(), trade_time = Wire.Time(order.CreatedAt), redirect_url = Redirect(context.Request, order), status = Status(order) });
            });

            api.MapGet("/plans", () => Wire.Json(new { plans = store.Plans.Where(p => p.IsPurchaseable && !p.CourseOnly).Select(PlanJson) }));

            api.MapGet("/plans/{id:int}", (int id) =>
            {
                var plan = store.Plans.FirstOrDefault(p => p.Id == id);
                return plan == null ? Wire.Error(404, "No such plan.") : Wire.Json(new { plans = new[] { PlanJson(plan) } });
            });

            api.MapPost("/plans", async (HttpContext context) =>
            {
                var user = context.Session().User;
                var body = await Courses.Read(context.Request);
                if (body.ValueKind != JsonValueKind.Object)
                    return Wire.Error(400, "The order is incomplete.");
                var plan = store.Plans.FirstOrDefault(p => p.Id == Wire.Int(body, "order_id"));
                if (plan == null || !plan.IsPurchaseable)
                    return Wire.Error(404, "This plan cannot be bought.");
                var courseId = Wire.Int(body, "course_id");
                var code = Wire.Text(body, "custom_code");
                if ((plan.CourseOnly || courseId != null || code != null)
                    && !store.CoursePlanCodes.Any(x => x.Code == code && x.UserId == user.Id && x.PlanId == plan.Id && x.CourseId == courseId))
                    return Wire.Error(422, "This plan is bought from its course's page.");
                var payType = Wire.Text(body, "pay_type");
                var card = payType == "stripe" ? CardOf(store, user.Id, Wire.Text(body, "pay_token")) : null;
                if (payType is not ("stripe" or "alipay" or "wechat"))
                    return Wire.Error(422, "Choose a payment method.");
                if (payType == "stripe" && card == null)
                    return Wire.Error(402, "Add a card first.");
                var order = store.NewOrder(user.Id, "plan", plan.Id, 1, courseId, payType, card?.Id);
                return Wire.Json(new { status = Status(order), order_id = order.Id.ToString(), redirect_url = Redirect(context.Request, order) });
            });

            api.MapGet("/plans/subscriptions", (HttpContext context) =>
            {
                var user = context.Session().User;
                return Wire.Json(new
                {
                    subscriptions = store.Subscriptions.Where(s => s.UserId == user.Id).Select(s =>
                    {
                        var plan = store.Plans.First(p => p.Id == s.PlanId);
                        return new
                        {
                            id = s.Id, plan = PlanJson(plan), payments = s.Payments, selectable_plan_count = 0, payment_source = s.PaymentSource,
                            minutes_of_tutoring = plan.MinutesOfTutoring, number_of_full_courses = plan.NumberOfFullCourses, created_at = Wire.Time(s.CreatedAt),
                            updated_at = Wire.Time(s.UpdatedAt), next_pay_at = Wire.Time(s.NextPayAt), is_active = true, group_rate = (string)null, student = user.Id,
                            course_options = s.CourseId == null ? Array.Empty<int>() : new[] { s.CourseId.Value }
                        };
                    })
                });
            });

            api.MapPost("/plans/subscriptions", async (HttpContext context) =>
            {
                var user = context.Session().User;
                var body = await Courses.Read(context.Request);
                var subscription = store.Subscriptions.FirstOrDefault(s => s.Id == Wire.Int(body, "subscription_id") && s.UserId == user.Id);
                if (subscription == null)
                    return Wire.Error(404, "No such subscription.");
                var payType = Wire.Text(body, "pay_type");
                if (payType is not ("alipay" or "wechat"))
                    return Wire.Error(422, "Choose Alipay or WeChat.");
                var order = store.NewOrder(user.Id, "renewal", subscription.Id, 1, subscription.CourseId, payType, null);
                return Wire.Json(new { status = Status(order), order_id = order.Id.ToString(), redirect_url = Redirect(context.Request, order) });
            });

            api.MapGet("/customer", (HttpContext context) => Wire.Json(CustomerJson(store.CustomerOf(context.Session().User.Id))));

            api.MapPost("/customer", async (HttpContext context) =>
            {
                var body = await Courses.Read(context.Request);
                var token = body.ValueKind == JsonValueKind.String ? body.GetString() : null;
                if (token == null || !store.CardTokens.Remove(token, out var card))
                    return Wire.Error(422, "The card token is unknown or already used.");
                var customer = store.CustomerOf(context.Session().User.Id);
                customer.Cards.Add(card);
                customer.DefaultSource = card.Id;
                return Wire.Json(CustomerJson(customer));
            });
        }

        static Card CardOf(Store store, int userId, string cardId)
        {
            var customer = store.CustomerOf(userId);
            return customer.Cards.FirstOrDefault(c => c.Id == (cardId ?? customer.DefaultSource));
        }

        static string Status(Order order) => order.Paid ? "paid" : "unpaid";

        static string Redirect(HttpRequest request, Order order) => order.PayType == "stripe" ? null : Wire.Url(request, $"pay/{order.Id}");

        static object PlanJson(Plan p) => new
        {
            id = p.Id, plan_name = p.PlanName, amount = p.Amount, description = p.Description, features = p.Features, feature_description = p.FeatureDescription,
            stripe_id = "plan_" + p.Id, minutes_of_tutoring = p.MinutesOfTutoring, number_of_full_courses = p.NumberOfFullCourses, payments = 0,
            selectable_plan_count = 0, is_purchaseable = p.IsPurchaseable, group_rate = (string)null, assessment_types = Array.Empty<int>()
        };

        static object CustomerJson(Customer customer)
        {
            var sources = customer.Cards.Select(c => new { id = c.Id, last4 = c.Last4, exp_month = c.ExpMonth, exp_year = c.ExpYear, status = (string)null, type = "card" }).ToList();
            return new { stripe_account = customer.Id, default_source = sources.FirstOrDefault(s => s.id == customer.DefaultSource), sources };
        }

        static IResult CardError(string code, string message, string param) => Wire.Json(new { error = new { type = "card_error", code, message, param } }, 402);

        static bool Luhn(string number) =>
            number.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;
    }
}
