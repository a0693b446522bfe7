/*
 * Gates method calls on a boolean policy setting. As a PostSharp method interception aspect,
 * OnInvoke asks ValidationHelper.UserHasAccess whether the configured Category and Policy resolve
 * to one of AllowedStates, and runs the wrapped method only if they do. When access is refused,
 * the call is cut short: a JSON object whose Message is MESSAGE_DISABLED goes into the method's
 * second argument, and a boolean return becomes false. The nested Serializer stores the three
 * properties so each aspect instance keeps its settings from build time to run time.
 */
using Newtonsoft.Json.Linq;
using PostSharp.Aspects;
using PostSharp.Serialization;
using System;

namespace LORRILIA.Core.Validation
{
    [Serializer(typeof(PolicyValidation.Serializer))]
    public sealed class PolicyValidation : MethodInterceptionAspect
    {
        public string Category { get; set; }
        public string Policy { get; set; }
        public PolicyState[] AllowedStates { get; set; }

        public PolicyValidation()
        {
            this.Category = string.Empty;
            this.Policy = string.Empty;
            // With Enabled and Undefined allowed, a policy set to true or missing from
            // configuration grants access, while one set to false (Disabled) denies it.
            this.AllowedStates = new PolicyState[] { PolicyState.Enabled, PolicyState.Undefined };
        }

        public const string MESSAGE_DISABLED = "Disabled by administrator";

        /// <summary>
        /// Checks the policy as OnInvoke does, for a method the aspect is not woven into: without access, outputJson
        /// holds the pre-defined message and the answer is false.
        /// </summary>
        public static bool Allows(string category, string policy, out string outputJson)
        {
            outputJson = null;
            // Uses the fixed default states rather than a per-instance AllowedStates, so only an
            // explicit false in configuration denies.
            if (ValidationHelper.UserHasAccess(category, policy, new PolicyState[] { PolicyState.Enabled, PolicyState.Undefined }))
            {
                return true;
            }
            outputJson = new JObject { { "Message", MESSAGE_DISABLED } }.ToString();
            return false;
        }

        public override void OnInvoke(MethodInterceptionArgs args)
        {
            if ( ValidationHelper.UserHasAccess(this.Category, this.Policy, this.AllowedStates))
            {
                args.Proceed();
            }
            else
            {
                // Interrumpt the method with pre-defined message
                JObject result = new JObject();
                result.Add("Message", JToken.FromObject(MESSAGE_DISABLED));
                
                // Replace method parameter (commonly a JSON result) for the JSON result defined previously
                if (args.Arguments.Count > 1)
                {
                    // Index 1 is the second parameter; a method with zero or one argument gets no
                    // message, only the boolean handling below.
                    args.Arguments[1] = result.ToString();
                }

                // On bolean methods, return false
                if (args.ReturnValue != null && args.ReturnValue.GetType() == typeof(bool))
                {
                    // Only a return value that is already a non-null boxed bool is overwritten;
                    // other return types keep whatever ReturnValue holds, since Proceed never ran.
                    args.ReturnValue = false;
                }
            }
        }

        public class Serializer : ReferenceTypeSerializer
        {
            public override void SerializeObject(object obj, IArgumentsWriter constructorArguments, IArgumentsWriter initializationArguments)
            {
                PolicyValidation instance = (PolicyValidation)obj;
                // Keys use the compiler's auto-property backing-field names, and DeserializeFields
                // reads back the same three keys, so renaming a key on one side alone breaks the
                // round trip.
                initializationArguments.SetValue("<Category>k__BackingField", instance.Category, "LORRILIA.Core.Validation.PolicyValidation");
                initializationArguments.SetValue("<Policy>k__BackingField", instance.Policy, "LORRILIA.Core.Validation.PolicyValidation");
                initializationArguments.SetValue("<AllowedStates>k__BackingField", instance.AllowedStates, "LORRILIA.Core.Validation.PolicyValidation");

            }

            public override void DeserializeFields(object obj, IArgumentsReader initializationArguments)
            {
                PolicyValidation instance = (PolicyValidation)obj;
                instance.Category = initializationArguments.GetValue<string>("<Category>k__BackingField", "LORRILIA.Core.Validation.PolicyValidation");
                instance.Policy = initializationArguments.GetValue<string>("<Policy>k__BackingField", "LORRILIA.Core.Validation.PolicyValidation");
                instance.AllowedStates = initializationArguments.GetValue<PolicyState[]>("<AllowedStates>k__BackingField", "LORRILIA.Core.Validation.PolicyValidation");
            }

            public override object CreateInstance(Type type, IArgumentsReader constructorArguments)
            {
                // Builds through the protected constructor, which sets no properties, and leaves
                // DeserializeFields to fill Category, Policy and AllowedStates afterwards.
                return new PolicyValidation(null);
            }
        }

        protected PolicyValidation(PortableFormatterConstructorContext context)
        {
        }
    }
}
