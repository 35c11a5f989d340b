// Browser side of the Speed Test page: GPS fixes and device motion reported to .NET.
let dotNetHelper = null;
let gpsWatchId = null;

function registerDotNetHelper(ref) {
    dotNetHelper = ref;
}

function startTracking(ref) {
    gpsWatchId = navigator.geolocation.watchPosition(pos => {
        // coords.speed is in m/s (null when the device does not know it); the page wants km/h.
        ref.invokeMethodAsync('ReportGps', (pos.coords.speed ?? 0) * 3.6);
        ref.invokeMethodAsync('ReportGpsAccuracy', pos.coords.accuracy);
    }, err => console.warn('GPS:', err.message), { enableHighAccuracy: true });
}

function onDeviceMotion(e) {
    // acceleration leaves gravity out; its size is what the page smooths and peaks.
    const a = e.acceleration;
    if (!dotNetHelper || !a || a.x == null) return;
    dotNetHelper.invokeMethodAsync('ReportAccel', Math.hypot(a.x, a.y ?? 0, a.z ?? 0));
}

async function enableMotion() {
    // iOS asks the user before it hands out motion events.
    if (typeof DeviceMotionEvent !== 'undefined' && typeof DeviceMotionEvent.requestPermission === 'function'
        && await DeviceMotionEvent.requestPermission() !== 'granted') return;
    window.addEventListener('devicemotion', onDeviceMotion);
}

function stopTracking() {
    if (gpsWatchId !== null) navigator.geolocation.clearWatch(gpsWatchId);
    gpsWatchId = null;
    window.removeEventListener('devicemotion', onDeviceMotion);
    dotNetHelper = null;
}
