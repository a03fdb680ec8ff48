/*
 * Tests for attribute-driven validation of Order. OrderValidator describes Order: its properties
 * match Order's by name and carry rule attributes, and its static methods are the callbacks those
 * attributes name through nameof. The static constructor registers the validator once, before any
 * test runs. The Validate helper runs TryValidate in a client or server context and returns the
 * collected notification. The tests cover when Required applies, server-only members, custom
 * rules, the type-level rule, strict validation, and property and model state.
 */
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.StateRules;
using VelnoVel.Core.Validations.Validators;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The defaults matter: Quantity 1 and Hidden "x" make a fresh Order pass every member rule,
    /// which the first test relies on.
    /// </summary>
    public class Order
    {
        public string Code { get; set; }
        public string Notes { get; set; }
        public int Quantity { get; set; } = 1;
        public bool Urgent { get; set; }
        public string Hidden { get; set; } = "x";
    }

    /// <summary>
    /// The attribute ties this metadata class to Order; members are matched to Order's properties
    /// by name.
    /// </summary>
    [ValidationMetadata(typeof(Order))]
    public class OrderValidator
    {
        [Visible]
        [Required(nameof(CodeRequired))]
        [ModelStateRule(nameof(OrderState))]
        public string Code { get; set; }

        [Visible]
        [CustomValidation(nameof(QuantityPositive))]
        public int Quantity { get; set; }

        [Visible]
        public string Notes { get; set; }

        [Required]
        public string Hidden { get; set; }

        /// <summary>
        /// Trigger for Required on Code: Code counts as required only for urgent orders. The tests
        /// at RequiredFollowsItsTriggerRule and PropertyStateFollowsStateAttributes depend on this.
        /// </summary>
        public static bool CodeRequired(Order order, ValidationContext context) => order.Urgent;

        /// <summary>
        /// Custom rule shape: it receives the value, the context and the result list, adds an error
        /// itself, and returns false on failure.
        /// </summary>
        public static bool QuantityPositive(int quantity, ValidationContext context, Notification results)
        {
            if (quantity > 0) return true;
            results.Add(context.Error("Quantity must be positive."));
            return false;
        }

        /// <summary>
        /// Here CustomValidation sits on a method and names the Notes property instead. The test
        /// with "far too long notes" (18 characters, over the limit of 10) shows that it runs for
        /// Notes.
        /// </summary>
        [CustomValidation(nameof(Notes))]
        public static bool NotesShort(string notes, ValidationContext context, Notification results)
        {
            if (notes == null || notes.Length <= 10) return true;
            results.Add(context.Error("Notes are too long."));
            return false;
        }

        /// <summary>
        /// Type-level rule over the whole order. TypeValidatorRunsOnlyWhenAllMembersPass expects it
        /// to run only after every member rule has passed.
        /// </summary>
        public static bool Validate(Order order, ValidationContext context, Notification results)
        {
            if (!order.Urgent || order.Notes != null) return true;
            results.Add(context.Error("Urgent orders need notes."));
            return false;
        }

        /// <summary>
        /// Model-state callback: deleting is allowed only for orders that are not urgent.
        /// </summary>
        public static void OrderState(ModelState state, Order order, ValidationContext context)
        {
            state.CanDelete = !order.Urgent;
        }
    }

    public class ValidationTests
    {
        /// <summary>
        /// A static constructor makes the registration happen once for the whole class, before any
        /// test uses Validation.Instance.
        /// </summary>
        static ValidationTests()
        {
            ValidationMap.Add<OrderValidator>();
        }

        private static Notification Validate(Order order, bool server = false)
        {
            var results = new Notification();
            // The context factory picks the mode: ForServer also checks members without Visible,
            // while ForClient skips them.
            Validation.Instance.TryValidate(server ? ValidationContext.ForServer(order) : ValidationContext.ForClient(order), results);
            return results;
        }

        [Fact]
        public void RequiredFollowsItsTriggerRule()
        {
            // A fresh order is not urgent, so CodeRequired is false and the empty Code passes.
            Assert.True(Validate(new Order()).IsValid());
            // Notes is set so that the type-level rule stays quiet, leaving the missing Code as
            // the only error.
            var results = Validate(new Order { Urgent = true, Notes = "n" });
            Assert.Equal("Code is required.", results.ToString());
            Assert.Equal("Code", ((ValidationResult)results.Single()).MemberName);
        }

        [Fact]
        public void MembersWithoutVisibleAreValidatedOnTheServerOnly()
        {
            // A single space in Hidden is treated as missing on the server, so Required treats
            // whitespace-only text as empty.
            var order = new Order { Hidden = " " };
            Assert.True(Validate(order).IsValid());
            Assert.Equal("Hidden is required.", Validate(order, server: true).ToString());
        }

        [Fact]
        public void CustomValidationOnPropertyAndOnMethodRun()
        {
            Assert.Equal("Quantity must be positive.", Validate(new Order { Quantity = 0 }).ToString());
            Assert.Equal("Notes are too long.", Validate(new Order { Notes = "far too long notes" }).ToString());
        }

        [Fact]
        public void TypeValidatorRunsOnlyWhenAllMembersPass()
        {
            // Code "A" makes every member pass, so the type rule runs and reports the missing
            // notes.
            Assert.Equal("Urgent orders need notes.", Validate(new Order { Urgent = true, Code = "A" }).ToString());
            // Code is missing here, so the member error is reported and the type rule does not
            // run.
            Assert.Equal("Code is required.", Validate(new Order { Urgent = true }).ToString());
        }

        [Fact]
        public void StrictValidationThrowsWithTheResults()
        {
            // Strict Validate reports failure by throwing, and the exception carries the
            // notification.
            var error = Assert.Throws<ValidationException>(() => Validation.Instance.Validate(ValidationContext.ForClient(new Order { Quantity = 0 })));
            Assert.False(error.Results.IsValid());
        }

        [Fact]
        public void PropertyStateFollowsStateAttributes()
        {
            var order = new Order();
            var code = new PropertyState();
            // The context names one member, so UpdatePropertyState reads that member's attributes.
            // Code has Visible and a Required trigger that is false here.
            Validation.Instance.UpdatePropertyState(code, new ValidationContext(order, nameof(Order.Code)));
            Assert.True(code.IsVisible && code.IsApplicable && !code.IsReadOnly);
            Assert.False(code.IsRequired);

            order.Urgent = true;
            Validation.Instance.UpdatePropertyState(code, new ValidationContext(order, nameof(Order.Code)));
            Assert.True(code.IsRequired);

            var hidden = new PropertyState();
            // Hidden has no Visible attribute, so it is not visible. Its Required has no trigger,
            // so it is always required.
            Validation.Instance.UpdatePropertyState(hidden, new ValidationContext(order, nameof(Order.Hidden)));
            Assert.False(hidden.IsVisible);
            Assert.True(hidden.IsRequired);
        }

        [Fact]
        public void ModelStateRuleFillsTheModelState()
        {
            var state = new ModelState();
            // UpdateModelState calls OrderState: an urgent order gets CanDelete false, a fresh one
            // gets true.
            Validation.Instance.UpdateModelState(state, new ValidationContext(new Order { Urgent = true }, nameof(Order.Code)));
            Assert.False(state.CanDelete);
            Validation.Instance.UpdateModelState(state, new ValidationContext(new Order(), nameof(Order.Code)));
            Assert.True(state.CanDelete);
        }

        [Fact]
        public void StringLengthChecksTrimmedLengthAgainstItsBounds()
        {
            var context = new ValidationContext(new Order(), nameof(Order.Code));
            var results = new Notification();
            // Length is counted after trimming: "  abcd  " becomes 4 characters, inside 2..4. "a"
            // has 1, below 2. With no minimum only the maximum is checked, and "abcde" has 5, over
            // 4. The two failure messages differ by whether a minimum was given.
            Assert.True(new StringLengthValidator(2, 4).Validate("  abcd  ", context, results));
            Assert.False(new StringLengthValidator(2, 4).Validate("a", context, results));
            Assert.False(new StringLengthValidator(null, 4).Validate("abcde", context, results));
            Assert.Equal(new[] { "Code must be between 2 and 4 characters long.", "Code must not be longer than 4 characters." },
                results.Select(r => r.Message));
        }
    }
}
