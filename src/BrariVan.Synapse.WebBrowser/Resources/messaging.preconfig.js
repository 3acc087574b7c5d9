// Run by SynapseJsBridge.Initialize before it registers messagingFacade (Initialize, GetMetadataXml,
// CreateContext). Sets up the page's synapse object: the page's contexts by context id, which the
// host answers into (synapse.contexts[id]), and the flag that synapse.populate sets once the host
// has loaded its metadata. messaging.js, which messagingFacade.Initialize() runs, adds the rest.
var synapse = {
    initialized: false,
    contexts: {}
};
