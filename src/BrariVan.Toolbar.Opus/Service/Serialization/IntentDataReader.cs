/*
 * Walks a message mapping and intent data in step, with one stack of message maps and one of
 * intent data, so nested messages and collections read from the right level. ReadMessage and
 * ReadCollection push a level and return a disposable that pops it. Callers must therefore dispose
 * those handles innermost first. ReadPrimitive resolves a field through the top message map's
 * setter. It takes the value from the top intent data or from the setter's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Common.Logging;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Serialization {
    internal class IntentDataReader {

        #region ctors

        public IntentDataReader(IAction intentActionMap, IMessageReference message, IntentData intentData) {
            _intentActionMap = intentActionMap;
            _intentDataStack = new Stack<IntentData>();
            _messageMapStack = new Stack<IMessage>();
            _messageMapStack.Push(_intentActionMap.MapMessage(message));
            _intentDataStack.Push(intentData);
        }
 

        #endregion

        #region Methods

        public IDisposable ReadMessage(IMessageReference message) {

            IMessage messageMap = _intentActionMap.MapMessage(message);

        
            _messageMapStack.Push(messageMap);

            IntentData intentData = PeekStack(_intentDataStack);

            // The copy fixes every iterating parameter to its next value. Inside a message that is
            // one item of a collection, every read of the item key returns that same item, and the
            // next ReadMessage moves on to the following one.
            _intentDataStack.Push(new IntentData(intentData.Parameters));

            return Disposable.Create(() => {
                                         _messageMapStack.Pop();
                                         _intentDataStack.Pop();
            });
        }

        public IDisposable ReadCollection(string fieldName, out int count) {

            IMessage messageMap = PeekStack(_messageMapStack);

            IntentData intentData = PeekStack(_intentDataStack);

            var collectionSetter = (ICollectionSetter) messageMap.MapField(fieldName);

            IList<string> intentParameterValues;
            // A missing collection key yields count 0 and pushes nothing, so the returned handle
            // does nothing when disposed.
            if (!intentData.TryGetValues(collectionSetter.IntentKey, out intentParameterValues)) {
                count = 0;
                return Disposable.Create(
                    () => {
                    });
            }

            count = intentParameterValues.Count;

            // The item key becomes an iterating parameter over the collection values. For values a
            // and b, count is 2: two primitive reads of the item key return a then b, while two
            // nested ReadMessage calls each freeze one of them.
            IntentData newIntentData = intentData.OverrideParameter(collectionSetter.ItemKey, intentParameterValues);
            
            _intentDataStack.Push(newIntentData);

            return Disposable.Create(() => {
                                         _intentDataStack.Pop();
            });
        }


        public T ReadPrimitive<T>(string fieldName) {

            IMessage messageMap = PeekStack(_messageMapStack);

            IPrimitiveSetter<T> primitiveSetter = (IPrimitiveSetter<T>) messageMap.MapField(fieldName);

            // A setter without an intent key always yields its default, and no intent data is
            // consulted.
            if (!primitiveSetter.Source.IntentKeySpecified) {
                return primitiveSetter.Source.DefaultValue;
            }

            IntentData intentData = PeekStack(_intentDataStack);

            string value;
            // False covers both an absent key and an exhausted or failing parameter.
            if (!intentData.TryGetNextValue(primitiveSetter.Source.IntentKey, out value)) {

                if (primitiveSetter.Source.DefaultValueSpecified) {
                    return primitiveSetter.Source.DefaultValue;
                }

                throw new OpusException("Required IntentKey is missing: " + primitiveSetter.Source.IntentKey);
            }
            return primitiveSetter.Cast(primitiveSetter.Converter.Convert(value));
        }

        #endregion

        #region Implementation

        private static TContext PeekStack<TContext>(Stack<TContext> stack) where TContext : class {
            TContext result = stack.Peek();
            // Stack.Peek throws on an empty stack by itself; this guard covers a null entry.
            if (result == null) {
                throw new OpusException("Metadata has structure Begin-End mismatch");
            }
            return result;
        }

        private readonly IAction _intentActionMap;
        private readonly Stack<IntentData> _intentDataStack;
        private readonly Stack<IMessage> _messageMapStack;

        #endregion
    }

}
