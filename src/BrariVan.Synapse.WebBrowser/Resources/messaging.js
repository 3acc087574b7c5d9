// Run by SynapseJsBridge the first time the page calls messagingFacade.Initialize() (the WebView2 host
// loads it with each document instead). Adds to the synapse object of messaging.preconfig.js:
//   synapse.populate()        has the host load its metadata, once, and sets synapse.initialized;
//   synapse.getMetadataXml()  that metadata, as XML;
//   synapse.configure(app)    a new context connected as app ({name: 'Ns.Name', version: 1}); it is
//                             stored at synapse.contexts[context.id], where the host answers it;
//   synapse.Subject           what each request returns: subscribe({onNext, onError, onCompleted})
//                             gives the request's answers, dispose() ends the request.
(function () {
    var lastId = 0;

    function nextId(prefix) {
        lastId += 1;
        return prefix + lastId;
    }

    // The host's JSON comes escaped for a string literal: unescape it, then parse it.
    function parse(s) {
        return JSON.parse(JSON.parse('"' + s + '"'));
    }

    synapse.Subject = function () {
        this.observers = [];
    };

    synapse.Subject.prototype.subscribe = function (observer) {
        var observers = this.observers;
        observers.push(observer);
        return {
            dispose: function () {
                var index = observers.indexOf(observer);
                if (index >= 0) {
                    observers.splice(index, 1);
                }
            }
        };
    };

    ['onNext', 'onError', 'onCompleted'].forEach(function (name) {
        synapse.Subject.prototype[name] = function (value) {
            this.observers.slice().forEach(function (observer) {
                if (observer[name]) {
                    observer[name](value);
                }
            });
        };
    });

    synapse.populate = function () {
        messagingFacade.Initialize();
        synapse.initialized = true;
    };

    synapse.getMetadataXml = function () {
        synapse.populate();
        return messagingFacade.GetMetadataXml();
    };

    // The context's eventManager gives {name: 'connectionOpened'} once it is connected; its proxies
    // then hold one function per action that the application imports, by action name.
    synapse.configure = function (application) {
        synapse.populate();
        var context = new Context(nextId('context'), messagingFacade.CreateContext());
        synapse.contexts[context.id] = context;
        context.configuration = context.request('Configure', { contextId: context.id, application: application });
        return context;
    };

    // native is the host's context: each of its methods takes the request as JSON.
    function Context(id, native) {
        var self = this;
        this.id = id;
        this.native = native;
        this.requests = {};
        this.proxies = {};

        this.eventManager = new synapse.Subject();
        this.eventManager.onEvent = function (name, s) {
            self.eventManager.onNext({ name: name, data: parse(s) });
        };

        this.pushNotificationManager = {
            onNext: function (s) {
                var notification = parse(s);
                self.answer(notification.guid, 'onNext', notification.value, false);
            },
            onError: function (s) {
                var notification = parse(s);
                self.answer(notification.guid, 'onError', notification, true);
            },
            onCompleted: function (s) {
                self.answer(parse(s).guid, 'onCompleted', undefined, true);
            }
        };

        // The actions that the page hosts: the page sets actionHost.handlers['Ns.Action'] to a
        // function (message, invocationContext) that returns the answer, or a Subject of answers.
        function host(actionName, version, message, guid, invocationContext) {
            function notify(method, body) {
                body.guid = guid;
                native[method](JSON.stringify(body));
            }
            function fail(error) {
                notify('NotifyOnError', { message: String(error && error.message || error) });
            }
            try {
                var result = self.actionHost.handlers[actionName](message, invocationContext);
                if (result && typeof result.subscribe === 'function') {
                    result.subscribe({
                        onNext: function (value) { notify('NotifyOnNext', { value: value }); },
                        onError: fail,
                        onCompleted: function () { notify('NotifyOnCompleted', {}); }
                    });
                } else {
                    notify('NotifyOnNext', { value: result });
                    notify('NotifyOnCompleted', {});
                }
            } catch (e) {
                fail(e);
            }
        }

        this.actionHost = { handlers: {}, invoke: host, subscribe: host };
    }

    Context.prototype.request = function (method, body) {
        var self = this;
        var requestId = nextId('request');
        var request = { requestId: requestId };
        for (var key in body) {
            request[key] = body[key];
        }
        var subject = new synapse.Subject();
        subject.dispose = function () {
            delete self.requests[requestId];
            self.native.DisposeRequest(JSON.stringify({ requestId: requestId }));
        };
        this.requests[requestId] = subject;
        this.native[method](JSON.stringify(request));
        return subject;
    };

    // An answer that comes after its request ended is dropped.
    Context.prototype.answer = function (guid, name, value, last) {
        var subject = this.requests[guid];
        if (!subject) {
            return;
        }
        if (last) {
            delete this.requests[guid];
        }
        subject[name](value);
    };

    // invoke({application, action, data, instance, broker}), discover({query}),
    // discoverByApplication({application}), discoverByAction({action}), discoverByInput({input}),
    // discoverByInputOutput({input, output}): each returns the request's Subject.
    ['Invoke', 'Discover', 'DiscoverByApplication', 'DiscoverByAction', 'DiscoverByInput', 'DiscoverByInputOutput'].forEach(function (method) {
        Context.prototype[method.charAt(0).toLowerCase() + method.slice(1)] = function (body) {
            return this.request(method, body);
        };
    });

    Context.prototype.generateProxies = function (s) {
        var self = this;
        parse(s).forEach(function (service) {
            self.proxies[service.action.name] = function (data) {
                return self.invoke({ application: service.application, action: service.action, data: data });
            };
        });
    };

    Context.prototype.dispose = function () {
        delete synapse.contexts[this.id];
        this.native.Dispose();
    };
})();
