/*
 * Builds validation metadata for a target type by reflecting over it and a separate validator
 * type. Create adds one member entry per public instance property of the target that lacks
 * IgnoreValidation, then calls Add. Add matches the validator's properties to those entries by
 * name and reads their attributes, scans the validator's public methods for custom-validation or
 * state attributes, and finally looks for whole-type Validate and ValidateOnServer methods. Add
 * can also be called again on an existing item with another validator type. A second type-level
 * method of the same kind throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

using VelnoVel.Core.Resources;
using VelnoVel.Core.Validations.StateRules;
using VelnoVel.Core.Validations.Validators;

using StateAttribute = VelnoVel.Core.Validations.StateRules.StateAttribute;

namespace VelnoVel.Core.Validations
{
    /// <summary>
    /// Factory for metadata
    /// </summary>
    public static class ValidationMetadataFactory
    {
        /// <summary>
        /// Name of the validator-type method used as the server-only whole-type validator.
        /// </summary>
        public const string ServerTypeValidatorMethodName = "ValidateOnServer";
        /// <summary>
        /// Name of the validator-type method used as the general whole-type validator.
        /// </summary>
        public const string TypeValidatorMethodName = "Validate";

        /// <summary>
        /// Adds the metadata item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="metadataItem">The metadata item.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        public static void Add(ValidationMetaDataItemKey key, Type validator, ValidationMetadataItem metadataItem)
        {
            // Member analysis needs the member entries to exist already. Validator properties
            // without a matching entry are skipped, and method attributes naming an unknown member
            // throw.
            AnalyseMemberMetadataItems(key.Type, validator, metadataItem);
            ResolveTypeValidator(key.Type, validator, metadataItem);
            ResolveServerTypeValidator(key.Type, validator, metadataItem);
        }

        /// <summary>
        /// Creates the specified type.
        /// </summary>
        /// <param name="key">The type.</param>
        /// <param name="validator">The validator.</param>
        /// <returns></returns>
        public static ValidationMetadataItem Create(ValidationMetaDataItemKey key, Type validator)
        {
            var metadataItem = new ValidationMetadataItem(key.Type);

            // Members must be added before Add runs; otherwise every property attribute on the
            // validator would be skipped and every method attribute would throw.
            AddMemberMetadataItems(key.Type, metadataItem);
            Add(key, validator, metadataItem);

            return metadataItem;
        }

        /// <summary>
        /// Determines whether [is ignored attribute defined] [the specified member info].
        /// </summary>
        /// <param name="memberInfo">The member info.</param>
        /// <returns></returns>
        internal static bool IgnoreMember(PropertyInfo memberInfo)
        {
            // Only attributes declared on this property are asked for. SingleOrDefault throws if
            // more than one IgnoreValidation attribute is returned.
            var isIgnoreAttributeDefined = memberInfo.GetCustomAttributes(typeof(IgnoreValidationAttribute), false)
                                         .SingleOrDefault();

            return isIgnoreAttributeDefined != null;
        }

        /// <summary>
        /// Creates the metadata key.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        internal static ValidationMetaDataItemKey CreateMetadataKey(Type type)
        {
            // With a ValidationMetadata attribute, the key uses that attribute's ProjectId and
            // MetadataFor type, so a validator class can register metadata for another type.
            // Example: class OrderRules marked for Order in project 5 gives key (5, Order);
            // without the attribute it gives (0, OrderRules).
            var metadataAttr = ReflectionTools.GetCustomAttributes<ValidationMetadataAttribute>(type, false);

            var metadataFor = metadataAttr.FirstOrDefault();

            if (metadataFor == null)
            {
                return new ValidationMetaDataItemKey(type);
            }
            else
            {
                return new ValidationMetaDataItemKey(metadataFor.ProjectId, metadataFor.MetadataFor);
            }
        }

        /// <summary>
        /// Adds the member metadata items.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="metadataItem">The metadata item.</param>
        private static void AddMemberMetadataItems(Type target, ValidationMetadataItem metadataItem)
        {
            foreach (var memberInfo in ReflectionTools.GetProperties(target, ReflectionFlags.Public | ReflectionFlags.Instance | ReflectionFlags.FlattenHierarchy))
            {
                if (IgnoreMember(memberInfo))
                {
                    continue;
                }

                MemberMetadataItem metaDataMember;

                // An existing entry with the same name is kept, so a repeated name does not throw
                // and the first property seen wins.
                if (metadataItem.Members.TryGetValue(memberInfo.Name, out metaDataMember) == false)
                {
                    metaDataMember = new MemberMetadataItem(memberInfo);
                    metadataItem.Members.Add(memberInfo.Name, metaDataMember);
                }
            }
        }

        /// <summary>
        /// Analyses the member metadata items.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="metadataItem">The metadata item.</param>
        private static void AnalyseMemberMetadataItems(Type target, Type validator, ValidationMetadataItem metadataItem)
        {
            // Properties are matched to members by name only; their types are not compared. A
            // validator property with no member of the same name is ignored.
            foreach (var propertyInfo in ReflectionTools.GetProperties(validator, ReflectionFlags.Public | ReflectionFlags.Instance | ReflectionFlags.FlattenHierarchy))
            {
                MemberMetadataItem memberMetadata;
                if (metadataItem.Members.TryGetValue(propertyInfo.Name, out memberMetadata))
                {
                    AnalysePropertyMemberMetadata(target, validator, propertyInfo, memberMetadata);
                }
            }

            // Get all methods, derived and public. Instance and static only for methods callable from this class
            const ReflectionFlags methodFlags = ReflectionFlags.Public
                                                | ReflectionFlags.Instance
                                                | ReflectionFlags.Static
                                                | ReflectionFlags.FlattenHierarchy;
            // Static methods are included as well as instance ones; each is handed to
            // AnalyseMethodMemberMetadata.
            foreach (var methodInfo in ReflectionTools.GetMethods(validator, methodFlags))
            {
                AnalyseMethodMemberMetadata(target, validator, methodInfo, metadataItem);
            }
        }

        #region Method member metadata

        /// <summary>
        /// Resolve Method member metadata
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="methodInfo">The method info.</param>
        /// <param name="metadataItem">The metadata item.</param>
        private static void AnalyseMethodMemberMetadata(
            Type target, Type validator, MethodInfo methodInfo, ValidationMetadataItem metadataItem)
        {
            // When a method has a custom validation attribute, its state attributes are never
            // examined.
            if (!ResolveMethodValidatorAttribute(target, validator, methodInfo, metadataItem))
            {
                ResolveMethodStateAttributes(target, validator, methodInfo, metadataItem);
            }
        }

        /// <summary>
        ///  Resolve Method state attributes
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="methodInfo">The method info.</param>
        /// <param name="metadataItem">The metadata item.</param>
        /// <exception cref="System.ArgumentException"></exception>
        private static void ResolveMethodStateAttributes(
            Type target, Type validator, MethodInfo methodInfo, ValidationMetadataItem metadataItem)
        {
            // Get model state attribute
            var stateAttr = ReflectionTools.FindCustomAttribute<StateAttribute>(methodInfo);
            if (stateAttr != null)
            {
                // The lookup is a linear search by member Name over all entries.
                var metaDataMember =
                    metadataItem.Members.Values.SingleOrDefault(p => p.Name == stateAttr.MemberName);

                if (metaDataMember != null)
                {
                    // Only a Required attribute also creates a validator, and AddValidator puts it
                    // first. The other kinds only store the link. A state attribute of any other
                    // kind gets no link but is still given the method.
                    if (stateAttr is RequiredAttribute)
                    {
                        metaDataMember.RequiredRuleLink = (RequiredAttribute)stateAttr;
                        metaDataMember.AddValidator(metaDataMember.RequiredRuleLink.CreateValidator(target, validator));
                    }
                    else if (stateAttr is Validators.ReadOnlyAttribute)
                    {
                        metaDataMember.ReadOnlyRuleLink = (Validators.ReadOnlyAttribute)stateAttr;
                    }
                    else if (stateAttr is VisibleAttribute)
                    {
                        metaDataMember.VisibleRuleLink = (VisibleAttribute)stateAttr;
                    }
                    else if (stateAttr is NotApplicableAttribute)
                    {
                        metaDataMember.NotApplicableRuleLink = (NotApplicableAttribute)stateAttr;
                    }
                    else if (stateAttr is CalculatedAttribute)
                    {
                        metaDataMember.CalculatedRuleLink = (Validators.CalculatedAttribute)stateAttr;
                    }

                    // The attribute is given the method on which it was found.
                    stateAttr.MethodInfo = methodInfo;
                }
                else
                {
                    // A state attribute naming a member the target lacks throws ArgumentException,
                    // with message E0187 formatted with the validator name, the method name and
                    // the target name.
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            ValidationMessages.E0187,
                            validator.FullName,
                            methodInfo.Name,
                            target.FullName));
                }
            }
        }

        /// <summary>
        ///  Resolve Method validator attribute
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="methodInfo">The method info.</param>
        /// <param name="metadataItem">The metadata item.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        private static bool ResolveMethodValidatorAttribute(
            Type target, Type validator, MethodInfo methodInfo, ValidationMetadataItem metadataItem)
        {
            var validationAttr = ReflectionTools.FindCustomAttribute<CustomValidationAttribute>(methodInfo);
            if (validationAttr != null)
            {
                var metaDataMember =
                    metadataItem.Members.Values.SingleOrDefault(p => p.Name == validationAttr.MemberName);

                if (metaDataMember != null)
                {
                    CustomValidator customValidator;

                    // If no custom validator can be made, nothing is added, but the method still
                    // counts as handled and its state attributes are skipped.
                    if (CustomValidationAttribute.TryCreateCustomValidator(
                        target, validator, methodInfo.Name, out customValidator))
                    {
                        // BusinessEvent and Environment are copied from the attribute onto the
                        // validator.
                        customValidator.BusinessEvent = validationAttr.BusinessEvent;
                        customValidator.Environment = validationAttr.Environment;

                        metaDataMember.AddValidator(customValidator);
                    }

                    // Returning true tells the caller the method is handled.
                    return true;
                }

                // A custom validation attribute naming an unknown member throws, with the same
                // E0187 message used for state attributes.
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        ValidationMessages.E0187,
                        validator.FullName,
                        methodInfo.Name,
                        target.FullName));
            }

            return false;
        }
        #endregion

        #region property member metadata

        /// <summary>
        /// Analyses the property member metadata.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="memberMetadata">The member metadata.</param>
        private static void AnalysePropertyMemberMetadata(
            Type target, Type validator, PropertyInfo propertyInfo, MemberMetadataItem memberMetadata)
        {
            // Runs four steps in order: object link, collection link, state attributes, then
            // declared validators. A Required validator created in the state step stays ahead of
            // the declared ones, because AddValidator inserts required validators first.
            ResolvePropertyObjectValidator(propertyInfo, memberMetadata);
            ResolvePropertyCollectionValidator(propertyInfo, memberMetadata);
            ResolvePropertyStateAttributes(target, validator, propertyInfo, memberMetadata);
            ResolvePropertyValidatorAttributes(target, validator, propertyInfo, memberMetadata);
        }

        /// <summary>
        /// Resolve Property the object validator.
        /// </summary>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="memberMetadata">The rule link.</param>
        private static void ResolvePropertyObjectValidator(PropertyInfo propertyInfo, MemberMetadataItem memberMetadata)
        {
            // Only class-typed properties are checked. The first ObjectValidator link found is
            // kept across repeated Add calls.
            if (ReflectionTools.IsClass(propertyInfo.PropertyType))
            {
                // Search for object attribute
                var rule = ReflectionTools.FindCustomAttribute<ObjectValidatorAttribute>(propertyInfo);
                if (rule != null)
                {
                    if (memberMetadata.ClassRuleLink == null)
                    {
                        memberMetadata.ClassRuleLink = rule;
                    }
                }
            }
        }

        /// <summary>
        /// Resolve Property the collection validator.
        /// </summary>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="memberMetadata">The member metadata.</param>
        private static void ResolvePropertyCollectionValidator(PropertyInfo propertyInfo, MemberMetadataItem memberMetadata)
        {
            // IsCollection is set even when no CollectionValidator attribute exists, in which case
            // CollectionRuleLink stays null.
            if (ReflectionTools.IsCollection(propertyInfo))
            {
                memberMetadata.IsCollection = true;
                // Search for collection attribute
                if (memberMetadata.CollectionRuleLink == null)
                {
                    memberMetadata.CollectionRuleLink = ReflectionTools.FindCustomAttribute<CollectionValidatorAttribute>(propertyInfo);
                }
            }
        }

        /// <summary>
        ///  Resolve property state attributes
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="memberMetadataItem">The member metadata item.</param>
        private static void ResolvePropertyStateAttributes(
            Type target, Type validator, MemberInfo propertyInfo, MemberMetadataItem memberMetadataItem)
        {
            // Each kind is looked up on its own, and a later Add call overwrites any link already
            // stored for that kind.
            ResolvePropertyStateAttribute<ModelStateRuleAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.ModelStateRuleLink = attr; });

            ResolvePropertyStateAttribute<PropertyStateRuleAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.PropertyStateRuleLink = attr; });

            ResolvePropertyStateAttribute<NotApplicableAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.NotApplicableRuleLink = attr; });

            ResolvePropertyStateAttribute<ReadOnlyAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.ReadOnlyRuleLink = attr; });

            ResolvePropertyStateAttribute<VisibleAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.VisibleRuleLink = attr; });

            ResolvePropertyStateAttribute<CalculatedAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.CalculatedRuleLink = attr; });


            // Each Add call that finds a Required attribute adds another required validator. Two
            // validator types carrying Required give the member two of them.
            if (ResolvePropertyStateAttribute<RequiredAttribute>(
                target,
                validator,
                propertyInfo,
                attr => { memberMetadataItem.RequiredRuleLink = attr; }))
            {
                // Validator def attribute found, set it.
                memberMetadataItem.AddValidator(memberMetadataItem.RequiredRuleLink.CreateValidator(target, validator));
            }
        }

        /// <summary>
        /// Resolve individual property state attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="setter">The setter.</param>
        /// <returns>Boolean determining if the state attribute was found or not.</returns>
        private static bool ResolvePropertyStateAttribute<T>(Type target, Type validator, MemberInfo propertyInfo, Action<T> setter) where T : StateAttribute
        {
            // The link is stored before ResolveStateRule runs, so it is in place even if that
            // resolution throws.
            var stateAttr = ReflectionTools.FindCustomAttribute<T>(propertyInfo);
            if (stateAttr != null)
            {
                setter(stateAttr);
                stateAttr.ResolveStateRule(target, validator);
            }

            // Reports whether the attribute was found, which the Required step uses to decide
            // whether to create a validator.
            return stateAttr != null;
        }

        /// <summary>
        ///  Resolve property validator attributes
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="memberMetadataItem">The member metadata item.</param>
        private static void ResolvePropertyValidatorAttributes(
            Type target, Type validator, MemberInfo propertyInfo, MemberMetadataItem memberMetadataItem)
        {
            // One validator is created per attribute and added in the order the attributes are
            // returned.
            foreach (var validatorAttr in ReflectionTools.FindCustomAttributes<ValidatorAttribute>(propertyInfo))
            {
                var declaredValidator = validatorAttr.CreateValidator(target, validator);
                memberMetadataItem.AddValidator(declaredValidator);
            }
        }
        #endregion

        #region type validator

        /// <summary>
        /// Resolves the server type validator.
        /// </summary>
        /// <param name="target">The type.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="metadataItem">The metadata.</param>
        private static void ResolveServerTypeValidator(Type target, Type validator, ValidationMetadataItem metadataItem)
        {
            CustomValidator customValidator;
            if (CustomValidationAttribute.TryCreateCustomValidator(
                target, validator, ServerTypeValidatorMethodName, out customValidator))
            {
                // A second ValidateOnServer, for example from another validator type passed to Add
                // on the same item, throws NotSupportedException with message E0088.
                if (metadataItem.ServerTypeValidator != null)
                {
                    throw new NotSupportedException(string.Format(
                                                 CultureInfo.InvariantCulture,
                                                 ValidationMessages.E0088,
                                                 target.Name,
                                                 ServerTypeValidatorMethodName));
                }

                // The environment is forced to server-only, whatever the created validator had.
                customValidator.Environment = Environments.ServerOnly;
                metadataItem.ServerTypeValidator = customValidator;
            }
        }

        private static void ResolveTypeValidator(Type target, Type validator, ValidationMetadataItem metadataItem)
        {
            CustomValidator customValidator;
            if (CustomValidationAttribute.TryCreateCustomValidator(
                target, validator, TypeValidatorMethodName, out customValidator))
            {
                // A second Validate method on the same item throws with message E0088. Unlike the
                // server one, the validator's environment is left as created.
                if (metadataItem.TypeValidator != null)
                {
                    throw new NotSupportedException(string.Format(
                                                 CultureInfo.InvariantCulture,
                                                 ValidationMessages.E0088,
                                                 target.Name,
                                                 TypeValidatorMethodName));
                }

                metadataItem.TypeValidator = customValidator;
            }
        }
        #endregion
    }
}
