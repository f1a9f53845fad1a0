// Stand-in for the game's servers: the table CDN (config and table files), the web API (the `pg`
// pages the client sends) and the realtime server. Users are kept in memory by gsn; tables are read
// from the client's own table files. Loopback only.
//   PORT         the port (default 8080)
//   CONFIG_FILE  the config values (default config.json beside this file), read on each request
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const querystring = require('querystring');

const PORT = parseInt(process.env.PORT || '8080', 10);
const CONFIG_FILE = process.env.CONFIG_FILE || path.join(__dirname, 'config.json');
const TABLE_DIR = path.join(__dirname, '..', '..', 'src', 'Assets', 'Resources', 'JsonRes');
const TABLE_NAMES = ['BattleModeTable', 'BulletTypeTable', 'ChestCharacterRateTable', 'CharacterTable', 'CharacterUpgradeTable',
  'CommonTable', 'ChestTable', 'ClanAttendRewardTable', 'ClanLevelTable', 'EventRewardTable', 'EventTable', 'IngameRewardTable',
  'LeagueRewardTable', 'LeagueTable', 'PackageItemTable', 'PackageListTable', 'PostMessageTable', 'QuestTable', 'QuestRewardTable',
  'RandomNicknameTable', 'ShopTable', 'ShotTypeTable', 'TipMessageTable', 'UserLevelTable', 'ResetTimingTable', 'StringTable'];

const tables = {};
function table(name) {
  if (!tables[name]) tables[name] = JSON.parse(fs.readFileSync(path.join(TABLE_DIR, 'JSON' + name + '.json'), 'utf8'));
  return tables[name];
}

// ------------------------------------------------------------------ users
const users = {};          // gsn -> user
const members = {};        // memberId -> gsn
let next_gsn = 100001;

function new_user(member_id, country) {
  const common = table('CommonTable')[0];
  const gsn = String(next_gsn++);
  const user = {
    gsn, country, member_id,
    nick: 'Guest' + gsn, level: 1, exp: 0,
    gold: common.TutoReward_Gold, jewel: common.TutoReward_Jewel,
    trophy: 0, heroes: {},
  };
  for (const id of [common.TutoReward_Char_1, common.TutoReward_Char_2])
    user.heroes[id] = { char_id: id, stone: 0, health_lv: 1, primary_lv: 1, super_lv: 1 };
  user.rep_hero = common.TutoReward_Char_1;
  users[gsn] = user;
  members[member_id] = gsn;
  return user;
}

function country_of(offset_minutes) {
  return { '540': 'KR', '480': 'TW', '180': 'RU', '0': 'GB' }[String(Math.round(Number(offset_minutes) || 0))] || 'US';
}

// ------------------------------------------------------------------ web API pages
const pages = {
  check_login(req) {
    let user = users[req.gsn] || (members[req.memberId] && users[members[req.memberId]]);
    if (!user) user = new_user(req.memberId || '', country_of(req.timezone_offset));
    return ok({ gsn: user.gsn, country: user.country });
  },
};

function ok(data) { return { result: 'success', data }; }
function fail(code) { return { result: 'fail', data: { code: String(code) } }; }

// ------------------------------------------------------------------ http
function config(base) {
  const values = JSON.parse(fs.readFileSync(CONFIG_FILE, 'utf8'));
  const tabledata = {};
  TABLE_NAMES.forEach((n) => { tabledata[n] = values.tabledata && values.tabledata[n] !== undefined ? values.tabledata[n] : 1; });
  return {
    api: base + '/api', host: '127.0.0.1', port: String(PORT),
    maintenance: JSON.stringify(values.maintenance), version: values.version,
    moregame_turn: String(values.moregame_turn), interad_turn: String(values.interad_turn), review_turn: String(values.review_turn),
    coupon: String(values.coupon), tabledata: JSON.stringify(tabledata),
  };
}

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
  res.end(typeof body === 'string' ? body : JSON.stringify(body));
}

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  const base = 'http://127.0.0.1:' + server.address().port;
  let m;
  if ((m = /^\/PocketHeroesArena\/(DEV|LIVE)\/mph_config\.json$/.exec(url.pathname))) return send(res, 200, config(base));
  if ((m = /^\/PocketHeroesArena\/(DEV|LIVE)\/JSON(\w+)\.json$/.exec(url.pathname))) {
    if (!TABLE_NAMES.includes(m[2])) return send(res, 404, { error: 'no table ' + m[2] });
    return send(res, 200, fs.readFileSync(path.join(TABLE_DIR, 'JSON' + m[2] + '.json'), 'utf8'));
  }
  if (url.pathname === '/api' && req.method === 'POST') {
    let body = '';
    req.on('data', (c) => { body += c; });
    req.on('end', () => {
      const fields = querystring.parse(body);
      const page = pages[fields.pg];
      let answer;
      try { answer = page ? page(fields) : fail(4); } catch (e) { console.error(e); answer = fail(5); }
      console.log('api', fields.pg, fields.gsn || '', answer.result);
      send(res, 200, answer);
    });
    return;
  }
  send(res, 404, { error: 'not found' });
});

server.listen(PORT, '127.0.0.1', () => console.log('stand-in server on http://127.0.0.1:' + server.address().port));
