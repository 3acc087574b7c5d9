/*
 * Turns objects into a field-by-field binary stream and back by building LINQ expression trees per
 * type, compiling them into delegates and caching both. Serialize and Deserialize fetch a delegate
 * from a per-type cache. On a miss, that cache compiles an expression from a second per-type
 * expression cache, which is pre-seeded with primitive writers and readers and otherwise filled by
 * a writer or reader context that walks the type. A context maps enums to the shared Enum entry,
 * IEnumerable<T> to a collection call over the item's expression, and attributed message types to
 * a block that visits their ordered MessageField properties, recursing into nested types. Writer
 * and reader take properties in the same order, so the wire layout depends on both staying in
 * step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using BrariVan.Synapse.Serialization.Binary;

namespace BrariVan.Synapse.Client.Serialization
{
    /// <summary>
    /// Serializes and deserializes messages using the binary protocol.
    /// This implementation can serialize message types decorated with
    /// <see cref="MessageAttribute"/> as well as the following primitives:
    ///     Boolean, Byte, Byte[], DateTime, Double, Enum,
    ///     Int32, Int64, IEnumerable[T], String.
    /// </summary>
    internal class MessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Gets a default instance of the serializer that can be used directly (it is thread-safe)
        /// </summary>
        public static readonly MessageSerializer Default = new MessageSerializer();

        /// <summary>
        /// Expression trees for writers, keyed by declared type. They are inlined into the trees of
        /// enclosing messages and compiled for top-level calls. The constructor seeds them for the
        /// primitives, and GetWriterExpression fills them on a miss.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>> _writerExpressionCache;
        /// <summary>
        /// Compiled writer delegates, wrapped in Lazy. If several threads miss the same type
        /// together, only the Lazy that ends up stored is evaluated, so its expression is compiled
        /// once.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Lazy<Action<object, BinaryFieldWriter>>> _writerCache;

        /// <summary>
        /// Reader expression trees, keyed and filled the same way as the writer expression cache.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>> _readerExpressionCache;
        /// <summary>
        /// Compiled reader delegates stored directly, not wrapped in Lazy. Concurrent first calls
        /// for one type may each run the compiling factory, and only one result is kept.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<BinaryFieldReader, object>> _readerCache;

        /// <summary>
        /// Fills every cache with entries for the supported primitives, so those types resolve
        /// without attribute lookups and message fields can reuse them. Each type gets a tree, used
        /// when it appears inside another type, and a ready delegate, used when the type is passed
        /// to Serialize or Deserialize directly, so those calls compile nothing.
        /// </summary>
        public MessageSerializer()
        {
            _writerExpressionCache = new ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>>();
            _writerCache = new ConcurrentDictionary<Type, Lazy<Action<object, BinaryFieldWriter>>>();

            _readerExpressionCache = new ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>>();
            _readerCache = new ConcurrentDictionary<Type, Func<BinaryFieldReader, object>>();

            {
                // The same block pattern repeats for each primitive. The tree unboxes obj to the
                // type and calls the Write overload whose single parameter has exactly that type,
                // found by reflection.
                var primitiveTypes = typeof(int);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(int)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                // Hand-written counterpart of the tree above, so Serialize with typeof(int) does
                // not compile anything.
                _writerCache[typeof(int)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((int)obj));
            }

            {
                var primitiveTypes = typeof(String);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(String)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(String)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((String)obj));
            }

            {
                var primitiveTypes = typeof(long);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(long)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(long)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((long)obj));
            }

            {
                var primitiveTypes = typeof(bool);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(bool)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(bool)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((bool)obj));
            }

            {
                var primitiveTypes = typeof(double);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(double)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(double)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((double)obj));
            }

            {
                var primitiveTypes = typeof(DateTime);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(DateTime)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(DateTime)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((DateTime)obj));
            }

            {
                // These entries serve every enum type, because CreateExpression sends any type
                // with IsEnum here. obj, a boxed enum value, is converted to Enum and written
                // through the Write(Enum) overload.
                var primitiveTypes = typeof(Enum);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(Enum)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(Enum)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((Enum)obj));
            }
           
            {
                var primitiveTypes = typeof(byte);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(byte)] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(byte)] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((byte)obj));
            }

            {
                // A byte array is treated as one value with its own Write overload, never as a
                // sequence of single bytes, because this cache entry is found before
                // CreateExpression runs.
                var primitiveTypes = typeof(byte[]);
                var objParam = Expression.Parameter(typeof(object), "obj");
                var writerParam = Expression.Parameter(typeof(BinaryFieldWriter), "writer");

                _writerExpressionCache[typeof(byte[])] =
                    Expression.Lambda<Action<object, BinaryFieldWriter>>(
                        Expression.Call(writerParam, typeof(BinaryFieldWriter).GetMethod("Write", new[] { primitiveTypes }), Expression.Convert(objParam, primitiveTypes)),
                        objParam,
                        writerParam);

                _writerCache[typeof(byte[])] =
                    new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((byte[])obj));
            }


            {
                // Reader trees call the parameterless read method and box the result to object,
                // the return type that every reader delegate shares.
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(int)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadInteger", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(int)] =
                    reader => reader.ReadInteger();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                // No Convert here, unlike the value-type readers; the result is used as is, which
                // the object-returning lambda accepts for a reference-typed result.
                _readerExpressionCache[typeof(String)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadString", new Type[] { })),
                        readerParam);

                _readerCache[typeof(String)] =
                    reader => reader.ReadString();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(long)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadLong", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(long)] =
                    reader => reader.ReadLong();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(bool)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadBoolean", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(bool)] =
                    reader => reader.ReadBoolean();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(double)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadDouble", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(double)] =
                    reader => reader.ReadDouble();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(DateTime)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadDateTime", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(DateTime)] =
                    reader => reader.ReadDateTime();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                // Every enum type reads through ReadEnum. An enclosing message's reader then
                // converts the result to the property's own enum type with ConvertChecked.
                _readerExpressionCache[typeof(Enum)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadEnum", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(Enum)] =
                    reader => reader.ReadEnum();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                _readerExpressionCache[typeof(byte)] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Convert(
                            Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadByte", new Type[] { })),
                        typeof(object)),
                        readerParam);

                _readerCache[typeof(byte)] =
                    reader => reader.ReadByte();
            }

            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                // As with the string reader, the blob result is returned without a Convert.
                _readerExpressionCache[typeof(byte[])] =
                    Expression.Lambda<Func<BinaryFieldReader, object>>(
                        Expression.Call(readerParam, typeof(BinaryFieldReader).GetMethod("ReadBlob", new Type[] { })),
                        readerParam);

                _readerCache[typeof(byte[])] =
                    reader => reader.ReadBlob();
            }
        }

        /// <summary>
        /// Prepare serializer to work with specific type to increase first run performance
        /// </summary>
        /// <param name="type"></param>
        public void Prepare(Type type)
        {
            // Warms only the writer side: it caches the writer tree and compiled delegate for the
            // type. The reader is still built on the first Deserialize.
            GetWriter(type);
        }

        /// <summary>
        /// Serializes an object (which must have a type decorated with <see cref="MessageAttribute"/>)
        /// into the stream passed as parameter.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="o">Object to serialize</param>
        /// <param name="stream">The stream where serialized data must be written in</param>
        public void Serialize(Type type, object o, Stream stream)
        {
            // Resolves the writer for the declared type, building and compiling it on first use. o
            // is cast to that type inside the delegate, so an object not convertible to it fails
            // there with an InvalidCastException.
            var writer = GetWriter(type);

            // A new field writer wraps the caller's stream on each call; the stream itself is not
            // closed or disposed here.
            var binaryWriter = new BinaryFieldWriter(stream);
            writer(o, binaryWriter);
            // Flushed once, after the whole object has been written and before control returns to
            // the caller.
            binaryWriter.Flush();
        }

        /// <summary>
        /// Deserializes a message from the stream passed as a parameter.
        /// </summary>
        /// <param name="type">Type of the object to deserialize (must be decorated with <see cref="MessageAttribute"/>)</param>
        /// <param name="stream">The stream where to read the serialized data from</param>
        /// <returns>Deserialized object</returns>
        public object Deserialize(Type type, Stream stream)
        {
            // Uses the same per-type cache scheme as Serialize, building and compiling the reader
            // tree on the first call for the type.
            var reader = GetReader(type);

            // The field reader is created per call. It consumes fields in the order the writer
            // produced them, since both sides take properties from GetMessageFields.
            var binaryReader = new BinaryFieldReader(stream);
            return reader(binaryReader);
        }

        private Expression<Action<object, BinaryFieldWriter>> GetWriterExpression(Type type)
        {
            // On a miss, a fresh context builds the tree. It receives the shared cache, so nested
            // types already cached, such as the primitives, are looked up instead of rebuilt. Only
            // the requested type is stored here; nested message trees are inlined into its tree
            // without an entry of their own.
            return _writerExpressionCache.GetOrAdd(type,
                t => new WriterExpressionContext(this, _writerExpressionCache).CreateExpression(t));
        }

        private Action<object, BinaryFieldWriter> GetWriter(Type type)
        {
            // A new Lazy is made on every call, but only the stored one's Value is read.
            // Compilation therefore happens on the first access for the type.
            return _writerCache.GetOrAdd(type,
                new Lazy<Action<object, BinaryFieldWriter>>(() => GetWriterExpression(type).Compile())).Value;
        }

        private Expression<Func<BinaryFieldReader, object>> GetReaderExpression(Type type)
        {
            // Same scheme as GetWriterExpression, using a reader context over the reader
            // expression cache.
            return _readerExpressionCache.GetOrAdd(type,
                t => new ReaderExpressionContext(this, _readerExpressionCache).CreateExpression(t));
        }

        private Func<BinaryFieldReader, object> GetReader(Type type)
        {
            // Compiles the reader tree for the type on first use and stores the resulting delegate
            // for later calls.
            return _readerCache.GetOrAdd(type, t => GetReaderExpression(t).Compile());
        }

        /// <summary>
        /// Shared walk over a type graph for both directions, where TDelegate is the writer or
        /// reader delegate type. Subclasses supply the trees for enums, enumerables and message
        /// bodies. A new instance is made per cache miss, so its variable dictionary belongs to a
        /// single build.
        /// </summary>
        private abstract class BaseExpressionContext<TDelegate>
        {
            /// <summary>
            /// The owner's shared cache, which the context only reads and never writes.
            /// </summary>
            private readonly ConcurrentDictionary<Type, Expression<TDelegate>> _expressionCache;

            protected abstract Expression<TDelegate> CreateExpressionForEnumerable(Type enumerableType, Type itemType);

            protected abstract Expression<TDelegate> GetEnumExpression();

            /// <summary>
            /// Builds the lambda that handles one message instance and reports its parameter list,
            /// so CreateExpression can reuse those parameters for its wrapper.
            /// </summary>
            protected abstract Expression<TDelegate> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields,
                out ParameterExpression[] delegateParameterExpressions);

            /// <summary>
            /// Maps types whose tree is being built right now to the local that will hold their
            /// delegate. A message that contains itself, directly or through other types, then
            /// refers to that local instead of recursing forever.
            /// </summary>
            private readonly Dictionary<Type, ParameterExpression> _expressionVariableCache = new Dictionary<Type, ParameterExpression>();

            public BaseExpressionContext(ConcurrentDictionary<Type, Expression<TDelegate>> expressionCache)
            {
                _expressionCache = expressionCache;
            }

            /// <summary>
            /// Chooses the tree by kind: enums first, then IEnumerable&lt;T&gt;, then types
            /// carrying MessageAttribute. Anything else throws NotSupportedException.
            /// </summary>
            public Expression<TDelegate> CreateExpression(Type type)
            {
                if (type.IsEnum)
                    return GetEnumExpression();
                
                // Matches only a type that is exactly IEnumerable<T>. A property declared as
                // List<T> or T[] falls through to the attribute check and throws unless that type
                // carries MessageAttribute.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return CreateExpressionForEnumerable(type, type.GetGenericArguments().First());
                
                // it's a message itself...
                if (!type.GetCustomAttributes(typeof(MessageAttribute), true).Any())
                    throw new NotSupportedException(string.Format("Type {0} is not supported", type));

                // Registered before the body is built, so self references found during the walk
                // resolve to this local.
                var expressionVariable = Expression.Variable(typeof(TDelegate), string.Format("expressionVariable{0}", type.FullName));
                _expressionVariableCache[type] = expressionVariable;

                ParameterExpression[] delegateParameterExpressions;
                var methodBodyExpression = CreateComplexTypeExpression(type, GetMessageFields(type),
                    out delegateParameterExpressions);

                // Removed once the body exists, so a later sibling of the same type is built
                // inline again rather than pointing at a local out of its scope. For a message
                // with two fields of type B, B is built twice, each time registering and removing
                // its local.
                _expressionVariableCache.Remove(type);

                // The wrapper declares the local, stores the body lambda in it and invokes it with
                // the same parameters. The body is a nested lambda closing over the local, so by
                // the time it runs the local already holds it and recursive invocations through
                // the local reach the same delegate.
                return Expression.Lambda<TDelegate>(Expression.Block(
                    new[] { expressionVariable },
                    Expression.Assign(expressionVariable, methodBodyExpression),
                    Expression.Invoke(expressionVariable, delegateParameterExpressions)),
                    delegateParameterExpressions);
            }

            /// <summary>
            /// Resolves a nested type's tree in three steps: the shared cache first, then the local
            /// of a type still under construction, then a fresh inline build.
            /// </summary>
            protected Expression GetExpression(Type type)
            {
                Expression<TDelegate> expression;
                if (_expressionCache.TryGetValue(type, out expression))
                    return expression;

                ParameterExpression expressionVariable;
                if (_expressionVariableCache.TryGetValue(type, out expressionVariable))
                    return expressionVariable;

                return CreateExpression(type);
            }

            /// <summary>
            /// Picks public properties carrying MessageFieldAttribute, inherited attributes
            /// included, and sorts them by Order; unmarked properties are ignored. For Id with
            /// Order 2, Name with Order 1 and an unmarked Note, the result is [Name, Id]. OrderBy
            /// is stable, so equal Order values keep the order GetProperties returned.
            /// </summary>
            private static PropertyInfo[] GetMessageFields(Type type)
            {
                return type.GetProperties().Select(p => new
                {
                    p,
                    attr = p.GetCustomAttributes(typeof(MessageFieldAttribute), true).FirstOrDefault() as MessageFieldAttribute
                }).Where(a => a.attr != null).OrderBy(a => a.attr.Order).Select(a => a.p).ToArray();
            }
        }

        /// <summary>
        /// Builds writer trees of the form (object obj, BinaryFieldWriter writer), writing each
        /// field by invoking that field type's own writer tree.
        /// </summary>
        private class WriterExpressionContext : BaseExpressionContext<Action<object, BinaryFieldWriter>>
        {
            /// <summary>
            /// Used to reach the owner's cached Enum writer tree.
            /// </summary>
            private readonly MessageSerializer _owner;

            public WriterExpressionContext(MessageSerializer owner,
                ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>> expressionCache)
                : base(expressionCache)
            {
                _owner = owner;
            }

            /// <summary>
            /// Every enum type gets the shared Enum tree. When the enum is the requested top-level
            /// type, GetWriterExpression then stores this same tree under that enum type too.
            /// </summary>
            protected override Expression<Action<object, BinaryFieldWriter>> GetEnumExpression()
            {
                return _owner.GetWriterExpression(typeof (Enum));
            }

            protected override Expression<Action<object, BinaryFieldWriter>> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields,
                out ParameterExpression[] delegateParameterExpressions)
            {
                // obj and writer become the body lambda's parameters and, through
                // delegateParameterExpressions, the wrapper's parameters as well.
                var objParamExpression = Expression.Parameter(typeof(object), "obj");
                var writerParamExpression = Expression.Parameter(typeof(BinaryFieldWriter), "writer");
                delegateParameterExpressions = new[] { objParamExpression, writerParamExpression };

                // Holds obj cast once to the message type, so every property read works on the
                // typed value.
                var convertedObjParamExpression = Expression.Variable(type, "typedObj");

                // Capacity covers the cast plus one writer call per field.
                var invocationExpressions = new List<Expression>(messageFields.Length + 1)
                {
                    Expression.Assign(convertedObjParamExpression, Expression.Convert(objParamExpression, type))
                };

                // Each field value is boxed to object to match the field writer's signature.
                // Fields are written in GetMessageFields order, which fixes their order on the
                // wire.
                invocationExpressions.AddRange(messageFields.Select(field => Expression.Invoke(
                    GetExpression(field.PropertyType),
                    Expression.ConvertChecked(Expression.Property(convertedObjParamExpression, field), typeof(object)),
                    writerParamExpression)));

                return Expression.Lambda<Action<object, BinaryFieldWriter>>(
                    Expression.Block(new[] { convertedObjParamExpression }, invocationExpressions),
                    objParamExpression,
                    writerParamExpression);
            }

            /// <summary>
            /// Writes an IEnumerable&lt;T&gt; through the writer's generic WriteCollection, passing
            /// it the sequence and a per-item callback.
            /// </summary>
            protected override Expression<Action<object, BinaryFieldWriter>> CreateExpressionForEnumerable(Type enumerableType, Type itemType)
            {
                var writerParamExpression = Expression.Parameter(typeof(BinaryFieldWriter), "writer");
                var objParamExpression = Expression.Parameter(typeof(object), "obj");

                // The callback is item => itemWriter((object)item, writer). It closes over the
                // outer writer parameter and, since its body is void, is typed Action<T>.
                var itemParamExpression = Expression.Parameter(itemType, "item");
                var enumItemWriterExpression = Expression.Lambda(
                    Expression.Invoke(GetExpression(itemType), Expression.ConvertChecked(itemParamExpression, typeof(object)), writerParamExpression),
                    itemParamExpression);

                // Expression.Call resolves an instance method named WriteCollection on
                // BinaryFieldWriter that takes one type argument and these two arguments. obj is
                // cast to the declared IEnumerable<T>.
                return Expression.Lambda<Action<object, BinaryFieldWriter>>(
                    Expression.Call(writerParamExpression, "WriteCollection",
                        new[] { itemType },
                        Expression.Convert(objParamExpression, enumerableType),
                        enumItemWriterExpression),
                    objParamExpression,
                    writerParamExpression);
            }
        }

        /// <summary>
        /// Builds reader trees of the form (BinaryFieldReader reader) returning object,
        /// constructing message instances and filling their fields in order.
        /// </summary>
        private class ReaderExpressionContext : BaseExpressionContext<Func<BinaryFieldReader, object>>
        {
            /// <summary>
            /// Used to reach the owner's cached Enum reader tree.
            /// </summary>
            private readonly MessageSerializer _owner;

            public ReaderExpressionContext(MessageSerializer owner,
                ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>> expressionCache)
                : base(expressionCache)
            {
                _owner = owner;
            }

            /// <summary>
            /// Every enum type gets the shared Enum reader tree; at top level, GetReaderExpression
            /// also stores it under the enum type.
            /// </summary>
            protected override Expression<Func<BinaryFieldReader, object>> GetEnumExpression()
            {
                return _owner.GetReaderExpression(typeof(Enum));
            }

            /// <summary>
            /// Reads an IEnumerable&lt;T&gt; through the reader's generic ReadCollection, which
            /// receives a parameterless item factory.
            /// </summary>
            protected override Expression<Func<BinaryFieldReader, object>> CreateExpressionForEnumerable(Type enumerableType, Type itemType)
            {
                var readerParamExpression = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                // The factory () => (T)itemReader(reader) takes no parameter and closes over the
                // outer reader, so each call reads one item from the same stream. ConvertChecked
                // unboxes or casts the object result to T.
                var enumItemReaderExpression = Expression.Lambda(Expression.ConvertChecked(
                    Expression.Invoke(GetExpression(itemType), readerParamExpression),
                    itemType));

                // The value returned by ReadCollection becomes the delegate's object return value.
                return Expression.Lambda<Func<BinaryFieldReader, object>>(
                    Expression.Call(readerParamExpression, "ReadCollection",
                        new[] { itemType },
                        enumItemReaderExpression),
                    readerParamExpression);
            }

            protected override Expression<Func<BinaryFieldReader, object>> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields,
                out ParameterExpression[] delegateParameterExpressions)
            {
                // Local holding the new instance. As the block's last expression, it is also the
                // value the delegate returns.
                var resultObjExpression = Expression.Variable(type, "resultObj");

                var readerParamExpression = Expression.Parameter(typeof(BinaryFieldReader), "reader");
                delegateParameterExpressions = new[] { readerParamExpression };

                // Non-public constructors are included, so a message type may hide its
                // parameterless constructor. Without one, GetConstructor returns null and
                // Expression.New throws while the tree is built.
                const BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                var defaultConstructor = type.GetConstructor(bindingFlags, null, new Type[0], new ParameterModifier[0]);

                // Capacity covers construction, one assignment per field and the trailing result.
                var invocationExpressions = new List<Expression>(messageFields.Length + 2)
                {
                    Expression.Assign(resultObjExpression, Expression.New(defaultConstructor))
                };

                // Fields are read in GetMessageFields order, the same order the writer used, and
                // each object result is converted to the property type. A property without a
                // setter makes Expression.Assign throw when the tree is built.
                invocationExpressions.AddRange(messageFields.Select(field => Expression.Assign(
                    Expression.Property(resultObjExpression, field),
                    Expression.ConvertChecked(Expression.Invoke(GetExpression(field.PropertyType), readerParamExpression),
                        field.PropertyType))));

                // Added last, so the block evaluates to the filled instance.
                invocationExpressions.Add(resultObjExpression);

                return Expression.Lambda<Func<BinaryFieldReader, object>>(
                    Expression.Block(new[] { resultObjExpression }, invocationExpressions),
                    readerParamExpression);
            }
        }
    }
}
