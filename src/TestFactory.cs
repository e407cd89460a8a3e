/*
 * Declares a class whose constructor and static create method have empty bodies.
 */
using System;
using branoren;

public class TestFactory {
	
	private static Object[] classes;

	public TestFactory() {

	}

	public static void create() {

	}

}
