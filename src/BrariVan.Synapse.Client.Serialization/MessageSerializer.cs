/*
 * Turns objects into a binary stream and back by building, for each type, an expression tree that
 * walks the type's marked properties in order and hands each value to a per-type field writer or
 * reader. Two nested contexts share one recursive builder: the writer side produces Action<object,
 * BinaryFieldWriter> and the reader side produces Func<BinaryFieldReader, object>. Both fall back
 * to prebuilt expressions for primitives, enums, byte arrays and DateTime. Built expressions live
 * in per-instance concurrent caches and are compiled into delegates that are cached for later
 * Serialize and Deserialize calls. Both sides visit fields in the same sorted order, which is what
 * lets a reader consume what a writer produced.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using BrariVan.Synapse.Client.Serialization;
using BrariVan.Synapse.Serialization.Binary;

namespace BrariVan.Synapse.Client.Serialization
{
    /// <summary>
    /// Each instance keeps its own caches, so a type prepared on one instance is built again on
    /// another.
    /// </summary>
    public class MessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Shared recursive builder. One instance is created for each top-level cache miss, so its
        /// in-progress variable table only sees the types of that one build.
        /// </summary>
        private abstract class BaseExpressionContext<TDelegate>
        {
            /// <summary>
            /// Owned by the serializer and shared with every context. It is read here but only
            /// filled by the serializer's GetOrAdd calls.
            /// </summary>
            private readonly ConcurrentDictionary<Type, Expression<TDelegate>> _expressionCache;
            /// <summary>
            /// Maps types whose expression is being built right now to a delegate variable. A type
            /// that refers to itself, directly or through IEnumerable&lt;T&gt;, then invokes that
            /// variable instead of recursing forever.
            /// </summary>
            private readonly Dictionary<Type, ParameterExpression> _expressionVariableCache = new Dictionary<Type, ParameterExpression>();

            public BaseExpressionContext(ConcurrentDictionary<Type, Expression<TDelegate>> expressionCache)
            {
                _expressionCache = expressionCache;
            }

            /// <summary>
            /// Picks the expression by kind. Any enum reuses the shared Enum entry, and an exact
            /// IEnumerable&lt;T&gt; gets a collection expression. Anything else must carry
            /// MessageAttribute, checked with inherit set to true; other types, such as float or
            /// List&lt;T&gt;, throw NotSupportedException.
            /// </summary>
            public Expression<TDelegate> CreateExpression(Type type)
            {
                if (type.IsEnum)
                    return GetEnumExpression();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return CreateExpressionForEnumerable(type, type.GetGenericArguments().First());

                if (!type.GetCustomAttributes(typeof(MessageAttribute), true).Any())
                    throw new NotSupportedException(string.Format("Type {0} is not supported", type));

                // The wrapper lambda declares this variable, assigns the inner lambda to it and
                // then invokes it, so recursive references compiled inside see the assigned
                // delegate at run time. Example: in a message Node with a Node property Next,
                // Next's call is built against this variable.
                var expressionVariable =
                    Expression.Variable(typeof(TDelegate),
                        string.Format("expressionVariable{0}", type.FullName));
                _expressionVariableCache[type] = expressionVariable;
                ParameterExpression[] delegateParameterExpressions;
                var expr = CreateComplexTypeExpression(type, GetMessageFields(type), out delegateParameterExpressions);
                // Removed once built, so a type used twice as siblings is built again rather than
                // treated as recursive.
                _expressionVariableCache.Remove(type);

                // The outer lambda reuses the inner lambda's parameters so that its signature
                // matches TDelegate exactly.
                return Expression.Lambda<TDelegate>(
                    Expression.Block(new[] { expressionVariable },
                        Expression.Assign(expressionVariable, expr),
                        Expression.Invoke(expressionVariable, delegateParameterExpressions)), delegateParameterExpressions);
            }

            protected abstract Expression<TDelegate> CreateExpressionForEnumerable(Type enumerableType, Type itemType);

            protected abstract Expression<TDelegate> GetEnumExpression();

            /// <summary>
            /// The lookup order matters. The shared cache comes first (seeded types and finished
            /// top-level types), then types under construction. Only then comes a fresh nested
            /// build, which is inlined into the caller and not stored in the shared cache.
            /// </summary>
            protected Expression GetExpression(Type type)
            {
                Expression<TDelegate> expr;
                if (_expressionCache.TryGetValue(type, out expr))
                    return expr;

                ParameterExpression variableExpr;
                if (_expressionVariableCache.TryGetValue(type, out variableExpr))
                    return variableExpr;

                return CreateExpression(type);
            }

            protected abstract Expression<TDelegate> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields, out ParameterExpression[] delegateParameterExpressions);

            /// <summary>
            /// Keeps only public properties with MessageFieldAttribute, using the first such
            /// attribute, and sorts them by its Order. OrderBy is stable, so equal Order values
            /// keep reflection order. Example: Id with Order 1 and Name with Order 2 are visited Id
            /// then Name, whatever their declaration order.
            /// </summary>
            private static PropertyInfo[] GetMessageFields(Type type)
            {
                return type
                            .GetProperties()
                            .Select(p =>
                                new
                                {
                                    p,
                                    attr = p.GetCustomAttributes(typeof(MessageFieldAttribute), true)
                                        .FirstOrDefault() as MessageFieldAttribute
                                })
                            .Where(o => o.attr != null)
                            .OrderBy(o => o.attr.Order)
                            .Select(o => o.p)
                            .ToArray();
            }
        }

        /// <summary>
        /// Builds writers that take the value boxed as object and push it through the
        /// BinaryFieldWriter.
        /// </summary>
        private class WriterExpressionContext : BaseExpressionContext<Action<object, BinaryFieldWriter>>
        {
            private readonly MessageSerializer _owner;

            public WriterExpressionContext(MessageSerializer owner,
                ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>> expressionCache)
                : base(expressionCache)
            {
                _owner = owner;
            }

            /// <summary>
            /// Every enum type, whatever its underlying type, is written through the single seeded
            /// Enum entry.
            /// </summary>
            protected override Expression<Action<object, BinaryFieldWriter>> GetEnumExpression()
            {
                return _owner.GetWriterExpression(typeof(Enum));
            }

            /// <summary>
            /// Produces obj =&gt; { typedObj = (type)obj; fieldWriter((object)typedObj.Field,
            /// writer); ... } with one invocation per field in sorted order. The list capacity
            /// counts the cast plus one write per field.
            /// </summary>
            protected override Expression<Action<object, BinaryFieldWriter>> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields, out ParameterExpression[] delegateParameterExpressions)
            {
                var objParamExpression = Expression.Parameter(typeof(object), "obj");
                var writerParamExpression = Expression.Parameter(typeof(BinaryFieldWriter), "writer");
                delegateParameterExpressions = new[] { objParamExpression, writerParamExpression };
                var convertedObjParamExpression = Expression.Variable(type, "typedObj");

                var expressions = new List<Expression>(messageFields.Length + 1);
                expressions.Add(
                    Expression.Assign(convertedObjParamExpression,
                        Expression.Convert(objParamExpression, type)));
                // Each field's writer is looked up or built by the declared property type, not the
                // runtime type of the value. The value is boxed so it fits the Action<object,
                // BinaryFieldWriter> shape.
                expressions.AddRange(
                    messageFields
                        .Select(field => Expression.Invoke(
                            GetExpression(field.PropertyType),
                            Expression.ConvertChecked(Expression.Property(convertedObjParamExpression, field), typeof(object)),
                            writerParamExpression)));

                var result = Expression.Block(new[] { convertedObjParamExpression }, expressions);

                return Expression.Lambda<Action<object, BinaryFieldWriter>>(result, objParamExpression, writerParamExpression);
            }

            /// <summary>
            /// Casts obj to IEnumerable&lt;itemType&gt; and calls
            /// writer.WriteCollection&lt;itemType&gt; with a per-item lambda that boxes each item
            /// and runs the item type's writer. The method is bound by name when the expression is
            /// built, so its signature must accept these two arguments.
            /// </summary>
            protected override Expression<Action<object, BinaryFieldWriter>> CreateExpressionForEnumerable(Type enumerableType, Type itemType)
            {
                var writerParam = Expression.Parameter(typeof (BinaryFieldWriter), "writer");
                var objParam = Expression.Parameter(typeof(object), "obj");

                var itemParam = Expression.Parameter(itemType, "item");
                var itemexpr = Expression.Lambda(
                    Expression.Invoke(
                        GetExpression(itemType),
                        Expression.ConvertChecked(itemParam, typeof(object)),
                        writerParam), 
                    itemParam);

                var blockExpr = 
                    Expression.Call(writerParam, "WriteCollection", new[] { itemType },
                        Expression.Convert(objParam, enumerableType),
                        itemexpr);

                var result = Expression.Lambda<Action<object, BinaryFieldWriter>>(blockExpr, objParam, writerParam);

                return result;
            }
        }

        /// <summary>
        /// Builds readers that return each value boxed as object; callers unbox it to the property
        /// type.
        /// </summary>
        private class ReaderExpressionContext : BaseExpressionContext<Func<BinaryFieldReader, object>>
        {
            private readonly MessageSerializer _owner;

            public ReaderExpressionContext(MessageSerializer owner, 
                ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>> expressionCache) 
                : base(expressionCache)
            {
                _owner = owner;
            }

            protected override Expression<Func<BinaryFieldReader, object>> GetEnumExpression()
            {
                return _owner.GetReaderExpression(typeof(Enum));
            }

            protected override Expression<Func<BinaryFieldReader, object>> CreateExpressionForEnumerable(Type enumerableType, Type itemType)
            {
                var readerParam = Expression.Parameter(typeof(BinaryFieldReader), "reader");

                // This lambda takes no parameters and closes over the reader parameter, so
                // ReadCollection<itemType> can call it per item. Each call unboxes the item
                // reader's result to itemType.
                var itemExpr = Expression.Lambda(
                    Expression.ConvertChecked(
                        Expression.Invoke(
                            GetExpression(itemType),
                            readerParam),
                        itemType));

                var block =
                    Expression.Call(readerParam, "ReadCollection", new[] { itemType }, itemExpr);

                var result = Expression.Lambda<Func<BinaryFieldReader, object>>(block, readerParam);

                return result;

            }

            /// <summary>
            /// Produces reader =&gt; { resultObj = new type(); resultObj.Field =
            /// (FieldType)fieldReader(reader); ...; resultObj }, reading fields in the same sorted
            /// order the writer used. The capacity counts the construction, one assignment per
            /// field and the final result.
            /// </summary>
            protected override Expression<Func<BinaryFieldReader, object>> CreateComplexTypeExpression(Type type, PropertyInfo[] messageFields, out ParameterExpression[] delegateParameterExpressions)
            {
                // result type variable
                var resultObjExpression =
                    Expression.Variable(type, "resultObj");

                var readerParamExpression =
                    Expression.Parameter(typeof(BinaryFieldReader), "reader");
                delegateParameterExpressions = new[] { readerParamExpression };

                var expressions = new List<Expression>(messageFields.Length + 2);

                // Needs a parameterless instance constructor, which may be non-public. Every
                // message field needs a setter for the assignments below to build.
                var constructor = type.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[0], new ParameterModifier[0]);
                expressions.Add(
                    Expression.Assign(resultObjExpression, Expression.New(constructor)));

                expressions.AddRange(
                    messageFields
                        .Select(field => Expression.Assign(
                            Expression.Property(resultObjExpression, field),
                            Expression.ConvertChecked(Expression.Invoke(GetExpression(field.PropertyType), readerParamExpression), field.PropertyType))));

                // The last expression of a block is its value, so the built object is what the
                // lambda returns.
                expressions.Add(resultObjExpression);

                return Expression.Lambda<Func<BinaryFieldReader, object>>(
                    Expression.Block(new[] { resultObjExpression }, expressions), delegateParameterExpressions);
            }
        }

        /// <summary>
        /// Seeds both sides for nine base types: int, string, long, bool, double, DateTime, Enum,
        /// byte and byte[]. Each goes into the expression cache, so message types can inline it,
        /// and into the delegate cache, so it can be used directly without compiling.
        /// </summary>
        public MessageSerializer()
        {
            _writerExpressionCache[typeof(int)] = (obj, writer) => writer.Write((int)obj);
            // The writer delegate cache holds Lazy values, so the seeded entries are wrapped the
            // same way.
            _writerCache[typeof(int)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((int)obj));
            _writerExpressionCache[typeof(string)] = (obj, writer) => writer.Write((string)obj);
            _writerCache[typeof(string)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((string)obj));
            _writerExpressionCache[typeof(long)] = (obj, writer) => writer.Write((long)obj);
            _writerCache[typeof(long)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((long)obj));
            _writerExpressionCache[typeof(bool)] = (obj, writer) => writer.Write((bool)obj);
            _writerCache[typeof(bool)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((bool)obj));
            _writerExpressionCache[typeof(double)] = (obj, writer) => writer.Write((double)obj);
            _writerCache[typeof(double)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((double)obj));
            _writerExpressionCache[typeof(DateTime)] = (obj, writer) => writer.Write((DateTime)obj);
            _writerCache[typeof(DateTime)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((DateTime)obj));
            _writerExpressionCache[typeof(Enum)] = (obj, writer) => writer.Write((Enum)obj);
            _writerCache[typeof(Enum)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((Enum)obj));
            _writerExpressionCache[typeof(byte)] = (obj, writer) => writer.Write((byte)obj);
            _writerCache[typeof(byte)] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((byte)obj));
            _writerExpressionCache[typeof(byte[])] = (obj, writer) => writer.Write((byte[])obj);
            _writerCache[typeof(byte[])] = new Lazy<Action<object, BinaryFieldWriter>>(() => (obj, writer) => writer.Write((byte[])obj));

            // The reader delegate cache holds plain delegates, so no Lazy wrapper is needed here.
            _readerExpressionCache[typeof(int)] = reader => reader.ReadInteger();
            _readerCache[typeof(int)] = reader => reader.ReadInteger();
            _readerExpressionCache[typeof(string)] = reader => reader.ReadString();
            _readerCache[typeof(string)] = reader => reader.ReadString();
            _readerExpressionCache[typeof(long)] = reader => reader.ReadLong();
            _readerCache[typeof(long)] = reader => reader.ReadLong();
            _readerExpressionCache[typeof(bool)] = reader => reader.ReadBoolean();
            _readerCache[typeof(bool)] = reader => reader.ReadBoolean();
            _readerExpressionCache[typeof(double)] = reader => reader.ReadDouble();
            _readerCache[typeof(double)] = reader => reader.ReadDouble();
            _readerExpressionCache[typeof(DateTime)] = reader => reader.ReadDateTime();
            _readerCache[typeof(DateTime)] = reader => reader.ReadDateTime();
            _readerExpressionCache[typeof(Enum)] = reader => reader.ReadEnum();
            _readerCache[typeof(Enum)] = reader => reader.ReadEnum();
            _readerExpressionCache[typeof(byte)] = reader => reader.ReadByte();
            _readerCache[typeof(byte)] = reader => reader.ReadByte();
            _readerExpressionCache[typeof(byte[])] = reader => reader.ReadBlob();
            _readerCache[typeof(byte[])] = reader => reader.ReadBlob();
        }

        /// <summary>
        /// Shared instance; its caches fill as types are used and are never cleared.
        /// </summary>
        public static readonly MessageSerializer Default = new MessageSerializer();

        /// <summary>
        /// Builds and compiles only the writer ahead of time; the reader is still built on the
        /// first Deserialize.
        /// </summary>
        public void Prepare(Type type)
        {
            GetWriter(type);
        }

        /// <summary>
        /// The type selects the cached writer and is the target of the cast inside it, so o must be
        /// an instance of that type. Flush runs after the whole graph is written so that buffered
        /// output reaches the stream.
        /// </summary>
        public void Serialize(Type type, object o, Stream stream)
        {
            var writer = GetWriter(type);
            var binaryFieldWriter = new BinaryFieldWriter(stream);
            writer(o, binaryFieldWriter);
            binaryFieldWriter.Flush();
        }

        /// <summary>
        /// Reads exactly the fields the writer for the same type emits, in the same order, so a
        /// stream written for a different type is misread.
        /// </summary>
        public object Deserialize(Type type, Stream stream)
        {
            var reader = GetReader(type);
            var binaryFieldReader = new BinaryFieldReader(stream);
            
            return reader(binaryFieldReader);
        }


        /// <summary>
        /// Expression trees per type, shared with the context instances so finished entries can be
        /// inlined into later builds.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>> _writerExpressionCache = 
            new ConcurrentDictionary<Type, Expression<Action<object, BinaryFieldWriter>>>();
        
        /// <summary>
        /// Compiled writers are wrapped in Lazy so that, even when concurrent GetOrAdd calls race,
        /// only the stored Lazy runs and compilation happens once.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Lazy<Action<object, BinaryFieldWriter>>> _writerCache = 
            new ConcurrentDictionary<Type, Lazy<Action<object, BinaryFieldWriter>>>();

        private readonly ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>> _readerExpressionCache = 
            new ConcurrentDictionary<Type, Expression<Func<BinaryFieldReader, object>>>();
        
        /// <summary>
        /// Compiled readers are stored directly. Concurrent first calls for one type may each
        /// compile, but only one delegate is kept.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<BinaryFieldReader, object>> _readerCache = 
            new ConcurrentDictionary<Type, Func<BinaryFieldReader, object>>();

        /// <summary>
        /// A new context is made for each miss; nested types found during that build are inlined
        /// rather than added here.
        /// </summary>
        private Expression<Action<object, BinaryFieldWriter>> GetWriterExpression(Type type)
        {
            return _writerExpressionCache.GetOrAdd(type,
                t => new WriterExpressionContext(this, _writerExpressionCache).CreateExpression(t));
        }

        /// <summary>
        /// A new Lazy is allocated on every call, but GetOrAdd returns the stored one. Its default
        /// thread-safe mode runs the compile at most once.
        /// </summary>
        private Action<object, BinaryFieldWriter> GetWriter(Type type)
        {
            return _writerCache.GetOrAdd(type, 
                new Lazy<Action<object, BinaryFieldWriter>>(() => 
                    GetWriterExpression(type).Compile())).Value;
        }

        /// <summary>
        /// Same pattern as GetWriterExpression, with a reader context sharing the reader expression
        /// cache.
        /// </summary>
        private Expression<Func<BinaryFieldReader, object>> GetReaderExpression(Type type)
        {
            return _readerExpressionCache.GetOrAdd(type,
                t => new ReaderExpressionContext(this, _readerExpressionCache).CreateExpression(t));
        }

        /// <summary>
        /// Goes through the expression cache before compiling, so the tree stays available for
        /// inlining into other readers.
        /// </summary>
        private Func<BinaryFieldReader, object> GetReader(Type type)
        {
            return _readerCache.GetOrAdd(type,
                t => GetReaderExpression(t).Compile());
        }
    }
}
