/*
 * Groups the payment-side JSON shapes as nested classes: the balance account, subscription plans
 * and subscriptions, plans, plan orders, credit products and product orders. The nested classes
 * are separate types that do not inherit from BalanceEntity. Most of them use snake_case property
 * names matched to JSON keys by name. Subscription instead maps PascalCase properties through
 * JsonProperty attributes.
 */
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{

    [Serializable]
    public class BalanceEntity : BaseEntity
    {
        public class UserBalanceAccount
        {
            private readonly BalanceEntity outerInstance;

            /// <summary>
            /// The only constructor takes the owning BalanceEntity, so a UserBalanceAccount cannot
            /// be created without one.
            /// </summary>
            public UserBalanceAccount(BalanceEntity outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual int UserId { get; set; }

            public virtual int Balance { get; set; }

            public virtual int Statucode { get; set; }
        }

        /// <summary>
        /// Keeps created_at, updated_at and next_pay_at as raw strings, so no date parsing happens
        /// here. Subscription parses the same keys into DateTime values instead. student is also a
        /// string here but a long there.
        /// </summary>
        public class SubPlansList
        {
            public int id { get; set; }
            /// <summary>
            /// Holds a list of plans here, whereas Subscription.Plan holds a single plan object
            /// under the key "plan".
            /// </summary>
            public List<Plans> plans { get; set; }
            public int payments { get; set; }
            public int selectable_plan_count { get; set; }
            public string payment_source { get; set; }
            public int minutes_of_tutoring { get; set; }
            public int number_of_full_courses { get; set; }
            public string created_at { get; set; }
            public string updated_at { get; set; }
            public string next_pay_at { get; set; }
            public bool is_active { get; set; }
            public string group_rate { get; set; }
            public string student { get; set; }
            public List<string> course_options { get; set; }
        }
        public class SubscriptionList
        {
            [Newtonsoft.Json.JsonProperty("subscriptions")]
            public List<Subscription> Subscriptions { get; set; }
        }

        public class Subscription
        {
            [Newtonsoft.Json.JsonProperty("id")]
            public int Id { get; set; }

            [Newtonsoft.Json.JsonProperty("plan")]
            public Plans Plan { get; set; }

            [Newtonsoft.Json.JsonProperty("payments")]
            public long Payments { get; set; }

            [Newtonsoft.Json.JsonProperty("selectable_plan_count")]
            public long SelectablePlanCount { get; set; }

            [Newtonsoft.Json.JsonProperty("payment_source")]
            public string PaymentSource { get; set; }

            [Newtonsoft.Json.JsonProperty("minutes_of_tutoring")]
            public long MinutesOfTutoring { get; set; }

            [Newtonsoft.Json.JsonProperty("number_of_full_courses")]
            public long NumberOfFullCourses { get; set; }

            /// <summary>
            /// created_at and updated_at are non-nullable, so a JSON null for either fails
            /// conversion. A null next_pay_at simply becomes a null NextPayAt.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("created_at")]
            public DateTime CreatedAt { get; set; }

            [Newtonsoft.Json.JsonProperty("updated_at")]
            public DateTime UpdatedAt { get; set; }

            [Newtonsoft.Json.JsonProperty("next_pay_at")]
            public DateTime? NextPayAt { get; set; }

            [Newtonsoft.Json.JsonProperty("is_active")]
            public bool IsActive { get; set; }

            [Newtonsoft.Json.JsonProperty("group_rate")]
            public string GroupRate { get; set; }

            [Newtonsoft.Json.JsonProperty("student")]
            public long Student { get; set; }

            /// <summary>
            /// Elements stay as plain objects, so Newtonsoft hands back JSON tokens or primitive
            /// values rather than typed options.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("course_options")]
            public List<object> CourseOptions { get; set; }
        }

        public class Plans
        {
            public int id { get; set; }
            public string plan_name { get; set; }
            /// <summary>
            /// amount is an integer here, while Products.price is a string, so the two prices need
            /// different handling.
            /// </summary>
            public int amount { get; set; }
            public string description { get; set; }
            public List<string> features { get; set; }
            public List<string> feature_description { get; set; }
            public string stripe_id { get; set; }
            public int minutes_of_tutoring { get; set; }
            public int number_of_full_courses { get; set; }
            public int payments { get; set; }
            public int selectable_plan_count { get; set; }
            public bool is_purchaseable { get; set; }
            public string group_rate { get; set; }
            public List<int> assessment_types { get; set; }
        }

        public class PlanOrder
        {
            public string status { get; set; }
            public string redirect_url { get; set; }
        }
        /// <summary>
        /// Uses public fields instead of properties; Newtonsoft fills public fields by name as
        /// well.
        /// </summary>
        public class ProductList
        {
            public Account account;
            public List<Products> products;
        }
        public class Account
        {
            public int user_id { get; set; }
            public int balance { get; set; }
        }

        public class Products
        {
            public int id { get; set; }
            public string name { get; set; }
            public string price { get; set; }
            public int credits { get; set; }
            public string currency { get; set; }
            public int index { get; set; }
        }

        public class Order
        {
            /// <summary>
            /// All four values are strings, including user_id, which Account keeps as an int.
            /// </summary>
            public string user_id { get; set; }
            public string order_id { get; set; }
            public string trade_time { get; set; }
            public string redirect_url { get; set; }
        }
    }
}
