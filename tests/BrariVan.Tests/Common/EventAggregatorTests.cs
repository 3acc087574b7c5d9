/*
 * Tests the dispatcher-based event aggregator. Events fetched by type are shared instances, and
 * observables redirect into them and read out of them. Subscriptions must honor filters and thread
 * options, and unsubscribing must work by token, by delegate and for subscribers held only weakly.
 * Every test builds its own aggregator through CreateAggregator, so subscriptions do not carry
 * over between tests.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Events;
using BrariVan.Common.ThreadDispatchers;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The event aggregator as the common metadata provider builds it (a background dispatcher and
    /// a UI dispatcher; the publisher thread stands in for the UI thread, which needs WPF).
    /// </summary>
    public class EventAggregatorTests
    {
        private static IEventAggregator CreateAggregator()
        {
            // Background deliveries are scheduled on the default task pool scheduler.
            return new EventAggregatorUsingDispatchers(new BackgroundThreadDispatcher(TaskScheduler.Default), new PublisherThreadDispatcher());
        }

        [Fact]
        public void RedirectedValues_ReachObservableSubscribers_UntilTheyDispose()
        {
            var aggregator = CreateAggregator();
            var source = new Subject<string>();
            var received = new List<string>();

            // GetEvent must return the same instance for the same event type, or a publisher and a
            // subscriber could hold different events and never meet.
            Assert.Same(aggregator.GetEvent<CompositePresentationEvent<string>>(), aggregator.GetEvent<CompositePresentationEvent<string>>());

            // "c" is sent while the redirect is still active but after the subscriber has
            // disposed, so its absence shows that disposing the observable subscription stops
            // delivery.
            using (source.RedirectTo(aggregator))
            {
                var subscription = aggregator.ToObservable<string>().Subscribe(received.Add);
                source.OnNext("a");
                aggregator.GetEvent<CompositePresentationEvent<string>>().Publish("b");
                subscription.Dispose();
                source.OnNext("c");
            }

            Assert.Equal(new[] { "a", "b" }, received);
        }

        [Fact]
        public void Subscribe_AppliesTheFilter_AndTheBackgroundOptionRunsOffThePublisherThread()
        {
            var evt = CreateAggregator().GetEvent<CompositePresentationEvent<int>>();
            var received = new List<int>();
            int backgroundThread = 0;
            var done = new ManualResetEventSlim();
            // Records which thread ran the background subscriber and signals the test, which
            // otherwise could not tell when the asynchronous delivery happened.
            Action<int> onBackground = i => { backgroundThread = Thread.CurrentThread.ManagedThreadId; done.Set(); };

            // The filter keeps only even payloads, so of 1 and 2 only 2 reaches the list.
            evt.Subscribe(received.Add, ThreadOption.PublisherThread, true, i => i % 2 == 0);
            evt.Subscribe(onBackground, ThreadOption.BackgroundThread, true);
            evt.Publish(1);
            evt.Publish(2);

            Assert.Equal(new[] { 2 }, received);
            // Waits up to ten seconds for the background delivery, then expects it to have run on
            // a thread other than the test's.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, backgroundThread);
        }

        [Fact]
        public void Unsubscribe_ByTokenOrByAction_StopsDelivery_AndUnknownOnesAreIgnored()
        {
            var evt = CreateAggregator().GetEvent<CompositePresentationEvent<string>>();
            var first = new List<string>();
            var second = new List<string>();

            var token = evt.Subscribe(first.Add, true);
            evt.Subscribe(second.Add, true);
            evt.Publish("a");
            // Removal by token and removal by method group both stop delivery. second.Add builds a
            // new delegate, so matching is by target and method. Removing the token again, or
            // removing a lambda that was never subscribed, must not throw.
            evt.Unsubscribe(token);
            evt.Unsubscribe(second.Add);
            evt.Unsubscribe(token);
            evt.Unsubscribe(s => { });
            evt.Publish("b");

            Assert.Equal(new[] { "a" }, first);
            Assert.Equal(new[] { "a" }, second);
            Assert.False(evt.Contains(token));
        }

        [Fact]
        public void Subscribe_WithoutKeepAlive_LetsTheSubscriberBeCollected_AndItsTokenStillUnsubscribes()
        {
            var evt = CreateAggregator().GetEvent<CompositePresentationEvent<string>>();
            var tokens = new List<SubscriptionToken>();
            var subscribers = new List<WeakReference>();
            // Subscribes on a thread that then ends, so no stack keeps the subscribers alive. Mono
            // scans stacks conservatively and may still keep one, so several subscribe and at least
            // one must be collected.
            var thread = new Thread(() =>
            {
                for (var i = 0; i < 10; i++)
                {
                    var receiver = new Receiver();
                    tokens.Add(evt.Subscribe(receiver.Receive));
                    subscribers.Add(new WeakReference(receiver));
                }
            });
            thread.Start();
            thread.Join();

            // Forces a collection and waits for finalizers, so subscribers held only weakly are
            // gone before the check.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.Contains(subscribers, subscriber => !subscriber.IsAlive);
            // Tokens stay usable after their subscribers are collected: each one must unsubscribe
            // without error and then no longer be contained.
            foreach (var token in tokens)
            {
                evt.Unsubscribe(token);
                Assert.False(evt.Contains(token));
            }
        }

        /// <summary>
        /// A subscriber whose only role is to be referenced, so that a WeakReference can show
        /// whether it was collected.
        /// </summary>
        private sealed class Receiver
        {
            public void Receive(string payload)
            {
            }
        }
    }
}
