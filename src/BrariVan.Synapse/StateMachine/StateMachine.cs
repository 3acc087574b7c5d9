using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.StateMachine
{
    /// <summary>
    /// A finite state machine: each state's registered transitions lead to other states; a state with no
    /// transitions of its own is terminal.
    /// </summary>
    public class StateMachine<TState> where TState : class
    {
        private readonly Dictionary<TState, Dictionary<Transition, TState>> _transitions = new Dictionary<TState, Dictionary<Transition, TState>>();
        private readonly object _sync = new object();
        private TState _state;

        public StateMachine(TState initialState)
        {
            _state = initialState;
        }

        public TState State
        {
            get { lock (_sync) return _state; }
        }

        public bool IsTerminal
        {
            get { lock (_sync) return !_transitions.ContainsKey(_state); }
        }

        public void RegisterTransition(TState source, Transition transition, TState target)
        {
            lock (_sync)
            {
                Dictionary<Transition, TState> edges;
                if (!_transitions.TryGetValue(source, out edges))
                {
                    edges = new Dictionary<Transition, TState>();
                    _transitions.Add(source, edges);
                }

                edges[transition] = target;
            }
        }

        /// <summary>
        /// Moves along the transition from the current state; returns whether the state reached is terminal.
        /// Throws when the current state has no such transition.
        /// </summary>
        public bool Advance(Transition transition)
        {
            lock (_sync)
            {
                Dictionary<Transition, TState> edges;
                TState target;
                if (transition == null || !_transitions.TryGetValue(_state, out edges) || !edges.TryGetValue(transition, out target))
                {
                    throw new InvalidOperationException(string.Format("State {0} has no transition '{1}'", _state, transition));
                }

                _state = target;
                return !_transitions.ContainsKey(_state);
            }
        }
    }
}
