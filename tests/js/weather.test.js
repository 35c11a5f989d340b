const test = require('node:test');
const assert = require('node:assert');
const { spawn } = require('node:child_process');
const path = require('node:path');
const settings = require('../../src/wwwroot/appsettings.json');
const { loadScript } = require('./fake-browser');

test('fetchWeatherByBeach against the stand-in', async t => {
    const stub = spawn(process.execPath, [path.join(__dirname, '../../stubs/weather-service.js'), '0']);
    t.after(() => stub.kill());
    const port = await new Promise(resolve => stub.stdout.once('data', line => resolve(String(line).match(/:(\d+)/)[1])));
    // appsettings.json, as the page serves it, with its addresses moved to the stand-in's free port.
    const service = {};
    for (const [key, address] of Object.entries(settings.WeatherService)) {
        const url = new URL(address);
        url.port = port;
        service[key] = url.href;
    }
    const script = loadScript('weather.js', {
        fetch: url => url === 'appsettings.json' ? Promise.resolve(new Response(JSON.stringify({ WeatherService: service }))) : fetch(url),
    });

    await t.test('a known beach is stored with all seven keys', async () => {
        await script.fetchWeatherByBeach('Ocean Grove Beach Victoria');
        assert.deepStrictEqual(JSON.parse(script.localStorage.getItem('weather')), {
            beach: 'Ocean Grove', lat: -38.2667, lng: 144.5167, windSpeed: 12.4, airTemp: 21.3, waterTemp: 17.8, windDir: 200,
        });
    });

    await t.test('an unknown beach leaves what was stored', async () => {
        const before = script.localStorage.getItem('weather');
        await script.fetchWeatherByBeach('Nowhere Sands');
        assert.strictEqual(script.localStorage.getItem('weather'), before);
    });

    await t.test('a service that does not answer leaves what was stored', async () => {
        const before = script.localStorage.getItem('weather');
        stub.kill();
        await new Promise(resolve => stub.once('exit', resolve));
        await script.fetchWeatherByBeach('Bondi');
        assert.strictEqual(script.localStorage.getItem('weather'), before);
    });
});
