using UnityEngine;
using Sfs2X;
using Sfs2X.Logging;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;


/// <summary>
/// Values follow declaration order, so inserting or reordering members shifts the value of every
/// later event.
/// </summary>
enum EventType {
	JOIN,		/* -> spawn player
				 * dann selber position broadcast
				 * dann syn broadcast -> man kann idR direkt antworten
				 * bei selber id nicht spawn, nur bei anderer id spawn
				 */
	LEAVE,		/* -> entferne spieler */
	SYN,		/* pings (vergangene zeit seit empfang der message) */
	POSITION,	/* -> speichere position */
	COORDINATE,	/* -> bewege <player> koordinate */
	JUMP,		/* -> springe */
	HIT_OPPONENT, /* Ziel des Angriffs -> Spieler trifft Gegner */
	SHOOT,		/* s.o. */
	RESPAWN, /* Spieler mit ID wird neu gespawnt */
	GRENADE
}
