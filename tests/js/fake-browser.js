// A small fake of the browser globals that the app's scripts use, and a loader that runs a script in it.
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

exports.loadScript = (name, globals = {}) => {
    const listeners = {};
    const stored = new Map();
    const context = vm.createContext({
        console,
        URLSearchParams,
        window: {
            addEventListener: (type, handler) => (listeners[type] ??= new Set()).add(handler),
            removeEventListener: (type, handler) => listeners[type]?.delete(handler),
            dispatch: (type, event) => listeners[type]?.forEach(handler => handler(event)),
        },
        localStorage: {
            getItem: key => stored.has(key) ? stored.get(key) : null,
            setItem: (key, value) => stored.set(key, String(value)),
        },
        ...globals,
    });
    vm.runInContext(fs.readFileSync(path.join(__dirname, '../../src/wwwroot/js', name), 'utf8'), context);
    return context;
};
