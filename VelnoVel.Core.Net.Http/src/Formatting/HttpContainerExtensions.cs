using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.CoreXp.Http.Shared.Formatting;

namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// Represents the set of HTTP Container extensions.
    /// </summary>
    public static class HttpContainerExtensions
    {
        /// <summary>
        /// Applies the specified PATCH Container to the specified target object.
        /// </summary>
        /// <param name="container">The PATCH Container to apply to the target object.</param>
        /// <param name="destination">The target object to receive the PATCH Container.</param>
        /// <param name="strict">true if all PATCH operations must be applied to the target object; otherwise, false.</param>
        /// <returns>true if all PATCH operations are able to be performed against the target object; otherwise, false.</returns>
        public static bool Apply(this HttpPatchContainer container, object destination, bool strict = true)
        {
            Check.ArgumentNotNull(container, "container");
            // An empty operation list leaves the destination untouched and still reports success.
            if (container.Operations.Any())
            {
                var destinationProperties = destination.GetType().GetProperties(ReflectionFlags.PublicProperties).ToList();
                IEnumerable<string> operationPaths = container.Operations.Select(o => o.Path);
                var destinationProperymatches =
                    destinationProperties.Where(p => operationPaths.Contains(p.Name) && p.GetSetMethod() != null).ToList();
                if (strict)
                {
                    // In strict mode any operation path that names no public settable property
                    // rejects the whole container before anything is written, so nothing is
                    // changed on failure.
                    if (operationPaths.Except(destinationProperymatches.Select(p => p.Name)).Any())
                    {
                        return false;
                    }
                }

                foreach (var property in destinationProperymatches)
                {
                    // Version is taken from the container's own Version rather than from an
                    // operation, and is left untouched when the container carries none.
                    if (property.Name.Equals("Version"))
                    {
                        if (container.Version.HasValue)
                        {
                            AssignPropertyValue(destination, property, container.Version);
                        }
                    }
                    else
                    {
                        // When several operations share a path only the first one is applied.
                        HttpPatchOperation patchOperation = container.Operations.First(o => o.Path.Equals(property.Name));
                        if (patchOperation.Operation == OperationType.Add ||
                            patchOperation.Operation == OperationType.Replace)
                        {
                            object value = patchOperation.Value;
                            AssignPropertyValue(destination, property, value);
                        }
                        else if (patchOperation.Operation == OperationType.Remove)
                        {
                            AssignPropertyValue(destination, property, null);
                        }
                    }
                }
            }
            // Non-strict mode always reaches here, even when some paths matched no property.
            return true;
        }

        /// <summary>
        /// Builds the entity container using the specified entity.
        /// </summary>
        /// <param name="entity">The entity to use to build the container.</param>
        /// <returns>The entity container.</returns>
        public static HttpEntityContainer BuildEntityContainer(this IHttpEntity entity)
        {
            HttpEntityContainer httpEntityContainer = CreateHttpEntityContainer();
            PopulateHttpEntityContainer(httpEntityContainer, entity);
            return httpEntityContainer;
        }

        /// <summary>
        /// Builds the entity container using the specified entity.
        /// </summary>
        /// <param name="entity">The entity to use to build the container.</param>
        /// <returns>The entity container.</returns>
        public static MobileProfileHttpContainer BuildMobileProfileContainer(this IMobileProfile entity)
        {
            return new MobileProfileHttpContainer()
            {
                MobileUIElements = entity.MobileUIElements,
                MobileUIOptions = entity.MobileUIOptions
            };
        }

        /// <summary>
        /// Builds the entity container using the specified entity.
        /// </summary>
        /// <param name="hypermediaEntity">The entity to use to build the container.</param>
        /// <returns>The entity container.</returns>
        public static HttpEntityContainer BuildEntityContainer(this IHypermediaEntity<IHttpEntity> hypermediaEntity)
        {
            HttpEntityContainer httpEntityContainer = BuildEntityContainer(hypermediaEntity.Content);

            // Empty link or action lists are left unset so that they can be omitted from the
            // output.
            if (hypermediaEntity.Links != null && hypermediaEntity.Links.Count > 0)
            {
                httpEntityContainer.Links = hypermediaEntity.Links;
            }

            if (hypermediaEntity.Actions != null && hypermediaEntity.Actions.Count > 0)
            {
                httpEntityContainer.Actions = hypermediaEntity.Actions;
            }

            httpEntityContainer.Self = hypermediaEntity.Self;

            return httpEntityContainer;
        }

        /// <summary>
        /// Builds a container of entity containers using the specified entities.
        /// </summary>
        /// <param name="entities">The entities to use to build the collection.</param>
        /// <returns>The entity collection container.</returns>
        public static IEnumerable<HttpEntityContainer> BuildEntityContainers(this IEnumerable<IHttpEntity> entities)
        {
            // Deferred: each entity is converted only when the result is enumerated.
            return entities.Select(BuildEntityContainer);
        }

        /// <summary>
        /// Builds a container of entity containers using the specified entities.
        /// </summary>
        /// <param name="entities">The entities to use to build the collection.</param>
        /// <returns>The entity collection container.</returns>
        public static IEnumerable<HttpEntityContainer> BuildEntityContainers(
            this IEnumerable<IHypermediaEntity<IHttpEntity>> entities)
        {
            return entities.Select(BuildEntityContainer);
        }

        /// <summary>
        /// Builds a container of entity containers using the specified entities.
        /// </summary>
        /// <param name="entities">The entities to use to build the collection.</param>
        /// <returns>The entity collection container.</returns>
        public static IEnumerable<HttpEntityContainer> BuildEntityContainers(
            this IHypermediaEntity<IEnumerable<IHttpEntity>> entities)
        {
            return entities.Content.Select(BuildEntityContainer);
        }

        /// <summary>
        /// Builds the entity container using the specified entity.
        /// </summary>
        /// <param name="entities">The entity to use to build the container.</param>
        /// <returns>The entity container.</returns>
        public static IEnumerable<HttpEntityContainer> BuildEntityContainers(
            this IHypermediaEntity<IEnumerable<IHypermediaEntity<IHttpEntity>>> entities)
        {
            return entities.Content.Select(BuildEntityContainer);
        }

        /// <summary>
        /// Builds the entity container using the specified entity.
        /// </summary>
        /// <param name="entity">The entity to use to build the container.</param>
        /// <returns>The entity container.</returns>
        public static IEnumerable<HttpEntityContainer> BuildEntityContainers(this CollectionHypermediaEntity entity)
        {
            return entity.Content.Select(BuildEntityContainer);
        }

        /// <summary>
        /// Builds the notification container using the specified notification.
        /// </summary>
        /// <param name="notification">The notification to use to build the container.</param>
        /// <returns>The notification container.</returns>
        public static HttpNotificationContainer BuildNotificationContainer(this Notification notification)
        {
            var httpNotificationContainer = new HttpNotificationContainer
                                                {
                                                    Notifications = new List<HttpNotificationItemContainer>() 
                                                };

            foreach (NotificationItem notificationItem in notification)
            {
                httpNotificationContainer.Notifications.Add(new HttpNotificationItemContainer
                                                                {
                                                                    Message = notificationItem.Message,
                                                                    Severity = notificationItem.Severity.ToString()
                                                                });
            }

            return httpNotificationContainer;
        }

        /// <summary>
        /// Builds the synchronization entity batch change containers using the specified synchronization entities.
        /// </summary>
        /// <param name="syncEntities">The synchronization entities to use to build the batch change containers.</param>
        /// <returns>The synchronization entity batch change containers.</returns>
        public static IEnumerable<HttpSyncEntityBatchChangeContainer> BuildSyncEntityBatchChangeContainers(
            this IEnumerable<HttpSyncEntity> syncEntities)
        {
            return syncEntities.Select(BuildHttpSyncEntityBatchChangeContainer);
        }

        /// <summary>
        /// Creates a container of entity containers using the specified container.
        /// </summary>
        /// <param name="container">The container to use to build the entity collection container.</param>
        /// <returns>The created entity collection container.</returns>
        public static HttpEntityCollectionContainer CreateEntityCollectionContainer(this HttpEntityContainer container)
        {
            // An empty collection container is created first, with no links, actions or self, and
            // then given the one item.
            HttpEntityCollectionContainer httpEntityCollectionContainer = CreateEntityCollectionContainer(null, null, null);
            httpEntityCollectionContainer.Items.Add(container);
            return httpEntityCollectionContainer;
        }

        /// <summary>
        /// Creates a container of entity containers using the specified containers.
        /// </summary>
        /// <param name="containers">The containers to use to build the entity collection container.</param>
        /// <returns>The created entity collection container.</returns>
        public static HttpEntityCollectionContainer CreateEntityCollectionContainer(
            this IEnumerable<HttpEntityContainer> containers)
        {
            HttpEntityCollectionContainer httpEntityCollectionContainer = CreateEntityCollectionContainer(null, null, null);
            httpEntityCollectionContainer.Items.AddRange(containers);
            return httpEntityCollectionContainer;
        }

        /// <summary>
        /// Creates a container of entity containers using the specified containers and hypermedia entity.
        /// </summary>
        /// <param name="containers">The containers to use to build the entity collection container.</param>
        /// <param name="hypermediaEntity">The hypermedia entity supplying the links, actions and URI.</param>
        /// <returns>The created entity collection container.</returns>
        public static HttpEntityCollectionContainer CreateEntityCollectionContainer(
            this IEnumerable<HttpEntityContainer> containers, CollectionHypermediaEntity hypermediaEntity)
        {
            HttpEntityCollectionContainer httpEntityCollectionContainer = CreateEntityCollectionContainer(
                hypermediaEntity.Links, hypermediaEntity.Actions, hypermediaEntity.Self);
            httpEntityCollectionContainer.Items.AddRange(containers);
            return httpEntityCollectionContainer;
        }

        /// <summary>
        /// Creates a container of entity containers using the specified containers and hypermedia entity.
        /// </summary>
        /// <param name="containers">The containers to use to build the entity collection container.</param>
        /// <param name="hypermediaEntity">The hypermedia entity supplying the links, actions and URI.</param>
        /// <returns>The created entity collection container.</returns>
        public static HttpEntityCollectionContainer CreateEntityCollectionContainer(
            this IEnumerable<HttpEntityContainer> containers, IHypermediaEntity<IEnumerable<IHttpEntity>> hypermediaEntity)
        {
            HttpEntityCollectionContainer httpEntityCollectionContainer = CreateEntityCollectionContainer(
                hypermediaEntity.Links, hypermediaEntity.Actions, hypermediaEntity.Self);
            httpEntityCollectionContainer.Items.AddRange(containers);
            return httpEntityCollectionContainer;
        }

        /// <summary>
        /// Creates a synchronization entity batch container using the specified synchronization entity batch change
        /// containers and hypermedia entity.
        /// </summary>
        /// <param name="syncEntities">The synchronization entities to use to build the batch container.</param>
        /// <returns>The synchronization entity batch container.</returns>
        public static HttpSyncEntityBatchContainer CreateHttpSyncEntityBatchContainer(
            this IEnumerable<HttpSyncEntityBatchChangeContainer> syncEntities, IHypermediaEntity<IHttpEntity> hypermediaEntity)
        {
            // Materialized once so the count and the added changes come from the same single
            // enumeration.
            var containerList = syncEntities.ToList();
            HttpSyncEntityBatchContainer batchContainer = CreateHttpSyncEntityBatchContainer(
                containerList.Count(), hypermediaEntity.Links, hypermediaEntity.Actions, hypermediaEntity.Self);
            batchContainer.Changes.AddRange(containerList);
            return batchContainer;
        }

        /// <summary>
        /// Creates a synchronization entity batch container using the specified synchronization entity batch change
        /// containers.
        /// </summary>
        /// <param name="syncEntities">The synchronization entities to use to build the batch container.</param>
        /// <returns>The synchronization entity batch container.</returns>
        public static HttpSyncEntityBatchContainer CreateHttpSyncEntityBatchContainer(
            this IEnumerable<HttpSyncEntityBatchChangeContainer> syncEntities)
        {
            var containerList = syncEntities.ToList();
            HttpSyncEntityBatchContainer batchContainer = CreateHttpSyncEntityBatchContainer(
                containerList.Count, null, null, null);
            batchContainer.Changes.AddRange(containerList);
            return batchContainer;
        }

        /// <summary>
        /// Deserializes the specified stream to the specified container type.
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="readStream">The stream to use to deserialize.</param>
        /// <returns>The deserialized container.</returns>
        public static T Deserialize<T>(this Stream readStream) where T : IHttpWireContainer
        {
            // The whole stream is read as text and then parsed, so the JSON must fit in memory;
            // the reader is not disposed, which leaves the caller's stream open.
            return JsonConvert.DeserializeObject<T>(new StreamReader(readStream).ReadToEnd());
        }

        /// <summary>
        /// Extracts an object from the specified container using the specified properties and type.
        /// </summary>
        /// <param name="container">The container to use for extraction.</param>
        /// <param name="properties">A collection of properties to populate from the container.</param>
        /// <param name="type">The type of object to create from the container.</param>
        /// <returns>A object extracted from the container which matches the type specified.</returns>
        public static object Extract(this object container, Dictionary<string, object> properties, Type type)
        {
            Check.ArgumentNotNull(container, "container");
            Check.ArgumentNotNull(properties, "properties");
            // The target type needs a public parameterless constructor.
            object entity = Activator.CreateInstance(type);
            IEnumerable<PropertyInfo> entityInterfaceProperties = typeof(IHttpEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties);
            IEnumerable<PropertyInfo> identityInterfaceProperties = typeof(IHttpIdentityEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties);
            IEnumerable<PropertyInfo> versionInterfaceProperties = typeof(IHttpVersionEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties);
            IEnumerable<PropertyInfo> containerIdentityProperties = container.GetType().GetProperties(ReflectionFlags.PublicProperties)
                .Where(p => entityInterfaceProperties.Any(e => e.Name.Equals(p.Name)) ||
                    identityInterfaceProperties.Any(i => i.Name.Equals(p.Name)) ||
                    versionInterfaceProperties.Any(v => v.Name.Equals(p.Name)))
                .ToList();
            // Only target properties named in the dictionary or matching a container identity
            // property are filled; the rest keep their constructor defaults.
            foreach (PropertyInfo property in type.GetProperties(ReflectionFlags.PublicProperties).Where(p => 
                (properties != null && properties.ContainsKey(p.Name)) ||
                containerIdentityProperties.Any(x => x.Name == p.Name)))
            {
                if (property.GetSetMethod() != null)
                {
                    PropertyInfo identityProperty = containerIdentityProperties
                        .SingleOrDefault(p => p.Name == property.Name);
                    if (identityProperty != null)
                    {
                        // Identity, version and entity-interface properties come from the
                        // container's typed members and take precedence over same-named dictionary
                        // entries.
                        property.SetValue(entity, identityProperty.GetValue(container));
                    }
                    else if (properties != null)
                    {
                        // The key is known to exist here because a property only enters the loop
                        // through the dictionary or an identity match.
                        object rawValue = properties[property.Name];
                        AssignPropertyValue(entity, property, rawValue);
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Extracts a collection of T instances from the specified container.
        /// </summary>
        /// <typeparam name="T">The type to extract from the container.</typeparam>
        /// <param name="container">The container from which to extract the object.</param>
        /// <returns>A collection of objects extracted from the container of type {T}.</returns>
        public static IEnumerable<T> Extract<T>(this HttpEntityCollectionContainer container) where T : IHttpEntity
        {
            Check.ArgumentNotNull(container, "container");
            var containers = new List<T>();
            foreach (HttpEntityContainer httpEntityContainer in container.Items)
            {
                containers.Add(httpEntityContainer.Extract<T>());
            }
            return containers;
        }

        /// <summary>
        /// Extracts a notification from the specified container.
        /// </summary>
        /// <param name="container">The container from which to extract the notification.</param>
        /// <returns>The notification instance.</returns>
        public static Notification Extract(this HttpNotificationContainer container)
        {
            var notification = new Notification();
            if (container.Notifications != null)
            {
                notification.AddRange(
                    container.Notifications.Select(s => new NotificationItem(s.Message, (SeverityType)Enum.Parse(typeof(SeverityType), s.Severity))));
            }
            return notification;
        }

        /// <summary>
        /// Extracts an object of type {T} from the specified container.
        /// </summary>
        /// <typeparam name="T">The type to extract from the container.</typeparam>
        /// <param name="container">The container from which to extract the object.</param>
        /// <returns>An object of type {T} extracted from the container.</returns>
        public static T Extract<T>(this HttpEntityContainer container) where T : IHttpEntity
        {
            // A missing property dictionary is replaced by an empty one, so only the identity
            // members are copied.
            return (T)Extract(container, container.Properties ?? new Dictionary<string, object>(), typeof(T));
        }

        /// <summary>
        /// Extracts an object of type {T} from the specified container.
        /// </summary>
        /// <typeparam name="T">The type to extract from the container.</typeparam>
        /// <param name="container">The container from which to extract the object.</param>
        /// <returns>An object of type {T} extracted from the container.</returns>
        public static T Extract<T>(this HttpSyncEntityBatchChangeContainer container) where T : IHttpEntity
        {
            return (T)Extract(container, container.Properties ?? new Dictionary<string, object>(), typeof(T));
        }

        /// <summary>
        /// Extracts the value of the specified link from the container.
        /// </summary>
        /// <param name="container">The container from which to extract the link information.</param>
        /// <param name="linkRelationship">The link relationship to extract.</param>
        /// <param name="linkMethod">The link method to extract.</param>
        /// <param name="linkType">The link type to extract.</param>
        /// <returns>The hypermedia link value for the specified relationship, method, and type.</returns>
        public static string ExtractLinkValue(this HttpEntityContainer container, string linkRelationship, HttpMethod linkMethod, RelationType linkType)
        {
            string result = null;
            // Relation and method must match exactly, while the relation type is compared ignoring
            // case; with no match the result is null.
            HypermediaLink hypermediaLink = container.Links == null ? null : container.Links.FirstOrDefault(x => x.Relation == linkRelationship
                && x.Method == linkMethod.ToString() && string.Equals(x.RelationType, linkType.ToString(), StringComparison.OrdinalIgnoreCase));
            if (hypermediaLink != null)
            {
                result = hypermediaLink.Href;
            }
            return result;
        }

        /// <summary>
        /// Extracts the value of the specified relationship from the collection container.
        /// </summary>
        /// <typeparam name="T">The entity type against which to extract containers from.</typeparam>
        /// <param name="container">The container from which to extract the link information.</param>
        /// <param name="linkRelationship">The link relationship to extract.</param>
        /// <param name="linkMethod">The link method to extract.</param>
        /// <param name="linkType">The link type to extract.</param>
        /// <returns>The extracted hypermedia link value for the specified relationship, method, and type.</returns>
        public static IDictionary<T, string> ExtractWithLinkValue<T>(this HttpEntityCollectionContainer container, string linkRelationship, HttpMethod linkMethod, RelationType linkType) where T : IHttpEntity
        {
            Check.ArgumentNotNull(container, "container");
            var result = new Dictionary<T, string>();
            foreach (HttpEntityContainer httpEntityContainer in container.Items)
            {
                // Two extracted entities that compare equal make Add throw, so the keys depend on
                // the entity's equality.
                result.Add(httpEntityContainer.Extract<T>(), httpEntityContainer.ExtractLinkValue(
                    linkRelationship, linkMethod, linkType));
            }
            return result;
        }

        /// <summary>
        /// Reads the HTTP response message using the specified container type.
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="responseMessage">The response message to deserialize.</param>
        /// <returns>The deserialized container.</returns>
        public static T ReadHttpResponseMessage<T>(this HttpResponseMessage responseMessage) where T : IHttpWireContainer
        {
            // Blocks on the asynchronous read until the whole body is available.
            return responseMessage.Content.ReadAsStreamAsync().Result.Deserialize<T>();
        }

        /// <summary>
        /// Serializes the specified container.
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="container">The container to serialize.</param>
        /// <returns>The serialized container.</returns>
        public static string Serialize<T>(this T container) where T : IHttpWireContainer
        {
            // TypeNameHandling.Auto writes a type name only where the runtime type differs from
            // the declared type, so values held as object in property dictionaries keep their type
            // for a reader using the same setting.
            return JsonConvert.SerializeObject(container, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                });
        }

        /// <summary>
        /// Writes the serialized container to the specified stream.
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="container">The container to serialize.</param>
        /// <param name="writeStream">The stream to use to serialize the container.</param>
        public static void Serialize<T>(this T container, Stream writeStream) where T : IHttpWireContainer
        {
            // The writer is flushed but not disposed, so the caller's stream stays open after
            // writing.
            var writer = new StreamWriter(writeStream);
            writer.Write(container.Serialize());
            writer.Flush();
        }

        /// <summary>
        /// Sets the content headers using the specified content type.
        /// </summary>
        /// <param name="content">The content for which to set the headers.</param>
        public static void SetContentHeaders(this HttpContent content, string contentType)
        {
            content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
        }

        /// <summary>
        /// Assigns the value to the specified property using the specified destination object.
        /// </summary>
        /// <param name="dest">The destination object to assign the value to the property.</param>
        /// <param name="property">The property to which to assign the value.</param>
        /// <param name="value">The value to assign to the property.</param>
        private static void AssignPropertyValue(object dest, PropertyInfo property, object value)
        {
            object destValue = null;
            // A null value is stored as null without conversion, so on a non-nullable value-type
            // property it fails when set.
            if (value != null)
            {
                // Nullable targets are converted to their underlying type, because
                // Convert.ChangeType cannot target Nullable<T> directly; the boxed result still
                // assigns to the nullable property.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (type.IsEnum)
                {
                    // Enum.ToObject accepts the underlying integer, so a JSON number such as 2
                    // becomes the enum member with value 2; a string name is not accepted here.
                    destValue = Enum.ToObject(type, value);
                }
                else
                {
                    // Conversion uses the invariant culture, so a string value such as "1.5"
                    // parses the same on every machine; a value that cannot be converted throws
                    // and stops the assignment.
                    destValue = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            property.SetValue(dest, destValue, null);
        }

        /// <summary>
        /// Builds a container of synchronization entity containers using the specified synchronization entities.
        /// </summary>
        /// <param name="syncEntity">The synchronization entity to use to build the container.</param>
        /// <returns>The synchronization entity batch change container.</returns>
        private static HttpSyncEntityBatchChangeContainer BuildHttpSyncEntityBatchChangeContainer(HttpSyncEntity syncEntity)
        {
            HttpSyncEntityBatchChangeContainer httpSyncEntityBatchChangeContainer = CreateHttpSyncEntityBatchChangeContainer();
            PopulateHttpSyncEntityBatchChangeContainer(httpSyncEntityBatchChangeContainer, syncEntity);
            return httpSyncEntityBatchChangeContainer;
        }

        /// <summary>
        /// Creates a container of entity containers using the specified parameters.
        /// </summary>
        /// <param name="links">The set of hypermedia links to use to build the container.</param>
        /// <param name="actions">The set of hypermedia actions to use to build the container.</param>
        /// <param name="self">The URI of the resource.</param>
        /// <returns>The created entity collection container.</returns>
        private static HttpEntityCollectionContainer CreateEntityCollectionContainer(
            List<HypermediaLink> links, List<HypermediaAction> actions, HypermediaLink self)
        {
            var httpEntityCollectionContainer = new HttpEntityCollectionContainer
                                                    {
                                                        Items = new List<HttpEntityContainer>()
                                                    };
            if (links != null && links.Count > 0)
            {
                httpEntityCollectionContainer.Links = links;
            }

            if (actions != null && actions.Count > 0)
            {
                httpEntityCollectionContainer.Actions = actions;
            }

            httpEntityCollectionContainer.Self = self;

            return httpEntityCollectionContainer;
        }

        /// <summary>
        /// Creates a new instance of a HTTP entity container.
        /// </summary>
        /// <returns>A HTTP entity container.</returns>
        private static HttpEntityContainer CreateHttpEntityContainer()
        {
            return new HttpEntityContainer
                       {
                           Properties = new Dictionary<string, object>()
                       };
        }

        /// <summary>
        /// Creates a new synchronization entity batch change container.
        /// </summary>
        /// <returns>The synchronization entity batch change container.</returns>
        private static HttpSyncEntityBatchChangeContainer CreateHttpSyncEntityBatchChangeContainer()
        {
            return new HttpSyncEntityBatchChangeContainer
                       {
                           Properties = new Dictionary<string, object>()
                       };
        }

        /// <summary>
        /// Creates a new synchronization entity batch container using the specified parameters.
        /// </summary>
        /// <param name="count">The number of changes in the batch.</param>
        /// <param name="links">The set of hypermedia links to use to build the container.</param>
        /// <param name="actions">The set of hypermedia actions to use to build the container.</param>
        /// <param name="self">The URI of the resource.</param>
        /// <returns>The synchronization entity batch container.</returns>
        private static HttpSyncEntityBatchContainer CreateHttpSyncEntityBatchContainer(
            int count, List<HypermediaLink> links, List<HypermediaAction> actions, HypermediaLink self)
        {
            var batchContainer = new HttpSyncEntityBatchContainer
                               {
                                   BatchSize = count,
                                   Changes = new List<HttpSyncEntityBatchChangeContainer>()
                               };
            if (links != null && links.Count > 0)
            {
                batchContainer.Links = links;
            }

            if (actions != null && actions.Count > 0)
            {
                batchContainer.Actions = actions;
            }

            batchContainer.Self = self;

            return batchContainer;
        }

        /// <summary>
        /// Populates the specified entity contianer from the entity.
        /// </summary>
        /// <param name="container">The container to populate from the entity.</param>
        /// <param name="entity">The entity which contains the information to populate into the container.</param>
        private static void PopulateHttpEntityContainer(HttpEntityContainer container, IHttpEntity entity)
        {
            Type type = entity.GetType();

            container.Class = type.Name;

            // Dynamic records contribute their dynamic members and skip the identity handling, so
            // Id and Version stay unset.
            var dynamicRecord = entity as IDynamicRecord;
            if (dynamicRecord != null)
            {
                PopulateHttpEntityContainerWithDynamicRecord(container, dynamicRecord);
            }
            else
            {
                PopulateHttpEntityContainerWithHttpEntity(container, entity, type);
            }
        }

        /// <summary>
        /// Populates the specified entity container with the specified dynamic record.
        /// </summary>
        /// <param name="container">The container to populate from the dynamic record.</param>
        /// <param name="dynamicRecord">The dynamic record which contains the information to populate into the container.</param>
        private static void PopulateHttpEntityContainerWithDynamicRecord(
            HttpEntityContainer container, IDynamicRecord dynamicRecord)
        {
            foreach (string property in dynamicRecord.GetDynamicMemberNames())
            {
                container.Properties.Add(property, dynamicRecord[property]);
            }
        }

        /// <summary>
        /// Populates the specified container from the specified entity and type.
        /// </summary>
        /// <param name="container">The container to populate from the entity.</param>
        /// <param name="entity">The entity which contains the information to populate into the container.</param>
        /// <param name="type">The type of entity to use to populate the container.</param>
        private static void PopulateHttpEntityContainerWithHttpEntity(HttpEntityContainer container, IHttpEntity entity, Type type)
        {
            var identityProperties = new List<string>();
            var identityEntity = entity as IHttpIdentityEntity;
            // An identity entity also supplies Version, so the version-only branch is checked only
            // when the identity cast fails.
            if (identityEntity != null)
            {
                container.Id = identityEntity.Id;
                container.Version = identityEntity.Version;
                identityProperties.AddRange(
                    typeof(IHttpIdentityEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties)
                        .Select(x => x.Name)
                        .ToList());
            }
            else
            {
                IHttpVersionEntity versionEntity = entity as IHttpVersionEntity;
                if (versionEntity != null)
                {
                    container.Version = versionEntity.Version;
                    identityProperties.AddRange(
                    typeof(IHttpVersionEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties)
                        .Select(x => x.Name)
                        .ToList());
                }
            }

            foreach (PropertyInfo property in ReflectionTools.GetProperties(type))
            {
                // Identity and version members travel in the container's own fields, so they are
                // left out of the property dictionary; a duplicate name would make Add throw.
                if (!identityProperties.Contains(property.Name))
                {
                    container.Properties.Add(property.Name, property.GetValue(entity));
                }
            }
        }

        /// <summary>
        /// Populates the synchronization entity batch change container using the specified synchronization entity.
        /// </summary>
        /// <param name="container">The container to populate.</param>
        /// <param name="syncEntity">The synchronization entity with which to populate the container.</param>
        private static void PopulateHttpSyncEntityBatchChangeContainer(
            HttpSyncEntityBatchChangeContainer container, HttpSyncEntity syncEntity)
        {
            container.Type = syncEntity.Type;
            container.Id = syncEntity.Id;
            // The change type goes on the wire as a single character from its enum entity value.
            container.ChangeType = syncEntity.ChangeType.GetEnumEntityValue<char>();
            container.ChangedOn = syncEntity.ChangedOn;
            if (syncEntity.Content != null)
            {
                var dynamicRecord = syncEntity.Content as IDynamicRecord;
                if (dynamicRecord != null)
                {
                    foreach (string property in dynamicRecord.GetDynamicMemberNames())
                    {
                        container.Properties.Add(property, dynamicRecord[property]);
                    }
                }
                else
                {
                    // Class is set only for typed content; dynamic content leaves it unset.
                    container.Class = syncEntity.Content.GetType().Name;
                    var identityProperties = new List<string>();
                    var identityEntity = syncEntity.Content as IHttpIdentityEntity;
                    if (identityEntity != null)
                    {
                        // Typed identity content overrides the Id copied above from the sync
                        // entity.
                        container.Id = identityEntity.Id;
                        container.Version = identityEntity.Version;
                        identityProperties.AddRange(
                            typeof(IHttpIdentityEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties)
                            .Select(x => x.Name)
                            .ToList());
                    }
                    else
                    {
                        IHttpVersionEntity versionEntity = syncEntity.Content as IHttpVersionEntity;
                        if (versionEntity != null)
                        {
                            container.Version = versionEntity.Version;
                            identityProperties.AddRange(
                            typeof(IHttpVersionEntity).GetPropertiesRecursively(ReflectionFlags.PublicProperties)
                                .Select(x => x.Name)
                                .ToList());
                        }
                    }

                    foreach (PropertyInfo property in ReflectionTools.GetProperties(syncEntity.Content.GetType()))
                    {
                        if (!identityProperties.Contains(property.Name))
                        {
                            container.Properties.Add(property.Name, property.GetValue(syncEntity.Content));
                        }
                    }
                }
            }
        }
    }
}
