const test = require('node:test');
const assert = require('node:assert');
const { loadScript } = require('./fake-browser');

function tracked(DeviceMotionEvent) {
    const gps = { cleared: [] };
    const navigator = {
        geolocation: {
            watchPosition: (onFix, onError, options) => { Object.assign(gps, { onFix, options }); return 7; },
            clearWatch: id => gps.cleared.push(id),
        },
    };
    const calls = [];
    const helper = { invokeMethodAsync: (method, value) => { calls.push([method, value]); return Promise.resolve(); } };
    return { script: loadScript('speedtest.js', { navigator, DeviceMotionEvent }), gps, calls, helper };
}

const motion = { acceleration: { x: 3, y: 4, z: 0 } };

test('fixes and motion reach the helper in km/h and m/s², and nothing after stopTracking', async () => {
    const { script, gps, calls, helper } = tracked();
    script.registerDotNetHelper(helper);
    script.startTracking(helper);
    await script.enableMotion();
    assert.strictEqual(gps.options.enableHighAccuracy, true);

    gps.onFix({ coords: { speed: 12.5, accuracy: 15 } });
    script.window.dispatch('devicemotion', motion);
    assert.deepStrictEqual(calls, [['ReportGps', 45], ['ReportGpsAccuracy', 15], ['ReportAccel', 5]]);

    script.stopTracking();
    script.window.dispatch('devicemotion', motion);
    assert.deepStrictEqual(gps.cleared, [7]);
    assert.strictEqual(calls.length, 3);
});

test('motion is not watched when the browser refuses permission', async () => {
    const { script, calls, helper } = tracked({ requestPermission: async () => 'denied' });
    script.registerDotNetHelper(helper);
    await script.enableMotion();
    script.window.dispatch('devicemotion', motion);
    assert.deepStrictEqual(calls, []);
});
